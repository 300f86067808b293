// Stand-in for Intuit's Intuit.IntuitSyncManager.SyncManagerServiceCommonTypes.OAuthCredentials: a signed-in user's OAuth tokens.
namespace Intuit.IntuitSyncManager.SyncManagerServiceCommonTypes
{
    public class OAuthCredentials
    {
        #region Public Properties
        public string ConsumerKey { get; set; }
        public string ConsumerKeySecret { get; set; }
        public string AccessKey { get; set; }
        public string AccessKeySecret { get; set; }
        #endregion
    }
}
