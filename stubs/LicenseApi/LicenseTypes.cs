/*
 * Stand-in for the licence server client's types: the states it answers with and the request
 * model it writes into a licence request file.
 */

namespace LicenseApi
{
    public enum ToolVersion
    {
        FULL,
        EXPIRED,
        DEMO,
        Professional = FULL,
        LicenseExpired = EXPIRED,
        Registered = FULL,
        Demo = DEMO
    }

    public enum ModuleStatus
    {
        NotPurchased,
        AlreadyExpired
    }

    public enum ItemStatus
    {
        AlreadyExpired
    }

    public enum PricingType
    {
        LIFETIME,
        CustomPricing
    }

    public class SubscriptionRequestModel
    {
        public int ModuleIndex { get; set; }
        public string ModelName { get; set; } = "";
        public PricingType pricingType { get; set; }
    }
}
