/*
 * Stand-in for the licence server's client, which can't be had here. It always refuses: the tool
 * stays in demo mode, no module is purchased, no item may be added, and no activation succeeds.
 * Only the request file is real: it is written to the temp folder for the user to send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LicenseApi
{
    public class LicenseController
    {
        private const string RefusedMessage = "The licence was refused.";
        private readonly int _toolId;
        private readonly string _toolName;

        public LicenseController(int toolId, string toolName)
        {
            _toolId = toolId;
            _toolName = toolName;
        }

        public ToolVersion GetLicenceStatus(int timeout)
        {
            return ToolVersion.DEMO;
        }

        public ModuleStatus GetModuleStatus(int moduleId, string moduleName)
        {
            return ModuleStatus.NotPurchased;
        }

        public ItemStatus GetItemStatusOnAddItem(int moduleId, string moduleName, string itemPath, ref string message)
        {
            message = RefusedMessage;
            return ItemStatus.AlreadyExpired;
        }

        public bool ActivateLicenseByKey(string key, int moduleId, ref string message)
        {
            message = RefusedMessage;
            return false;
        }

        public bool ActivateLicense(string licenceFilePath, ref string message)
        {
            message = RefusedMessage;
            return false;
        }

        public string GenerateCustomLicenceRequest(List<SubscriptionRequestModel> models)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("ToolId=" + _toolId);
            text.AppendLine("ToolName=" + _toolName);
            foreach (SubscriptionRequestModel model in models)
            {
                text.AppendLine("Module=" + model.ModuleIndex + ";" + model.ModelName + ";" + model.pricingType);
            }
            string path = Path.Combine(Path.GetTempPath(), _toolName + "_LicenceRequest_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".req");
            File.WriteAllText(path, text.ToString());
            return path;
        }
    }
}
