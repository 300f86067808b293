// Stand-in for QuickBooks' DataSyncUtils.QBInformation: the installed copy's licence number and product code,
// dashes included, read from the environment variables QB_LICENSE_KEY and QB_PRODUCT_ID; empty when unset.
using System;

namespace DataSyncUtils
{
    public static class QBInformation
    {
        #region Public Methods
        public static string GetLicenseKey()
        {
            return Environment.GetEnvironmentVariable("QB_LICENSE_KEY") ?? string.Empty;
        }

        public static string GetProductId()
        {
            return Environment.GetEnvironmentVariable("QB_PRODUCT_ID") ?? string.Empty;
        }
        #endregion
    }
}
