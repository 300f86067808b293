// Stand-in for QuickBooks' sign-in service, SetUp.QIM.QBIdentityManager. Not rebuilt: the signed-in user's tokens are
// read from QB_CONSUMER_KEY, QB_CONSUMER_SECRET, QB_ACCESS_KEY and QB_ACCESS_SECRET; nobody is signed in when none is set.
using System;
using Intuit.IntuitSyncManager.SyncManagerServiceCommonTypes;

namespace SetUp.QIM
{
    public class QBIdentityManager
    {
        #region Public Properties
        public static QBIdentityManager Instance { get; } = new QBIdentityManager();
        #endregion

        #region Public Methods
        public OAuthCredentials GetOauthTokens()
        {
            OAuthCredentials credentials = new OAuthCredentials();
            credentials.ConsumerKey = Environment.GetEnvironmentVariable("QB_CONSUMER_KEY");
            credentials.ConsumerKeySecret = Environment.GetEnvironmentVariable("QB_CONSUMER_SECRET");
            credentials.AccessKey = Environment.GetEnvironmentVariable("QB_ACCESS_KEY");
            credentials.AccessKeySecret = Environment.GetEnvironmentVariable("QB_ACCESS_SECRET");
            if (credentials.ConsumerKey == null && credentials.ConsumerKeySecret == null
                && credentials.AccessKey == null && credentials.AccessKeySecret == null)
            {
                return null;
            }
            return credentials;
        }
        #endregion
    }
}
