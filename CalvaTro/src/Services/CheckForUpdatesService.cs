using System;
using System.Net;
using GarreNo;

namespace CalvaTro.Services
{
    /// <summary>
    /// Service class to manage the checking for updates for a product
    /// </summary>
    public class CheckForUpdatesService
    {
        #region Data
        /// <summary>
        /// Delegate to notify the caller that the asyncronous operation was completed
        /// </summary>
        /// <param name="buildNumber">The  last available build number for the product. Usefull to check against the current build to assess if product is current.</param>
        /// <param name="error">The error which hapened during to async checking process. If it is null it means the operation has succseed</param>        
        public delegate void BuildDataDelegate(int buildNumber, Exception error);
        /// <summary>
        ///  The delegate to be called to notify on completing the async call for getting the last available build number for the product
        /// </summary>
        public event BuildDataDelegate BuildData;
        /// <summary>
        /// Remembered from the last request; a second call on the same instance overwrites it.
        /// </summary>
        private string productId = null;
        #endregion
        #region Public methods
        /// <summary>
        /// Async method to get the last available build for the given product
        /// </summary>
        /// <param name="productId">The product code</param>
        /// <param name="langId">The language id: e.g: 1033 for en-US, 1034 for es-An</param>
        /// <param name="isEvaluation">Whether this is evaluation build or not</param>
        public void GetBuildNumberAsync(string productId, string langId, bool isEvaluation)
        {
            this.productId = productId;            
            // Evaluation is sent as 1 or 0; e.g. product "X", langId "1033", not evaluation gives
            // prodcode=X&langid=1033&eval=0.
            string query = string.Format("http://updates.example/build/latestbuild.php?prodcode={0}&langid={1}&eval={2}", productId, langId, isEvaluation?1:0);
            LANDETROLog.LogInfo("Sending request to " + query);            
            WebClient webClient = new WebClient();
            // Each call uses its own WebClient, so several checks can run at once and each raises
            // BuildData separately.
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            webClient.DownloadStringAsync(new Uri(query));
        }
        #endregion
        #region Private methods

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            int latestLanguageBuild = 0;
            try
            {
                // Reading Result throws when the download failed; the catch swallows it and leaves
                // the build at 0, and the failure is then reported through e.Error.
                LANDETROLog.LogInfo("String received " + e.Result);
                if (!string.IsNullOrEmpty(e.Result))
                {
                    latestLanguageBuild = Convert.ToInt32(e.Result);
                }

            }
            catch
            {
                //do nothing, we fail silently if an error happens
            }
            if (BuildData != null)
            {
                if (e.Error != null)
                {
                    BuildData(0, e.Error);
                }
                else
                {
                    // A reply of zero, an empty reply or one that is not a number counts as
                    // failure; the raw reply becomes the exception message.
                    BuildData(latestLanguageBuild, latestLanguageBuild == 0 ? new Exception(e.Result) : null);
                }

            }
        }
        #endregion
    }
}
