using System;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
    public class SharedDictionaryConnection
    {
        private SharedDictionary sharedDictionary;
        private static SharedDictionaryConnection instance;

        /// <summary>
        /// This holds the last address given, and stays empty until one is set.
        /// </summary>
        private string setSharedDictionaryURL = "";

        // States if we need to reconnect to the shared dictionary
        // Required when we want to change the shared dictionary url
        private Boolean reconnectToDictionary = false;

        private SharedDictionaryConnection()
        {
            sharedDictionary = new SharedDictionary();
            sharedDictionary.Url = "";
            sharedDictionary.Opened += new EventHandler(sharedDictionary_Opened);
            sharedDictionary.Closed += new EventHandler(sharedDictionary_Closed);
        }

        /// <summary>
        /// As we currently do not have access to the URL of the shared dictionary
        /// created by the phidgetserver.exe program, we exposed this function
        /// to enable this assignment
        /// </summary>
        /// <param name="address"></param>
        public void setSharedDictionaryAddress(String address)
        {
            // saving value in here, so we do not need to find it later on by looking into the textbox
            setSharedDictionaryURL = address;

            // Inside a development environment only the address is assigned;
            // otherwise the shared dictionary is closed, reopened or opened
            if (Util.InDevelopmentEnvironment)
                sharedDictionary.Url = setSharedDictionaryURL;
            else
            {
                // closing shared dictionary if address is empty
                if (setSharedDictionaryURL == "")
                {
                    // With an empty address the Closed handler only empties Url and does not
                    // reopen.
                    sharedDictionary.Close();
                }
                else
                {
                    // if dictionary should be opened but is already open, closing it
                    // and then reopening
                    if (sharedDictionary.Status == ConnectionStatus.Connected)
                    {
                        // The flag is set before Close so the Closed handler reopens with the new
                        // address; Url is assigned there, not here, while the link is still open.
                        reconnectToDictionary = true;
                        sharedDictionary.Close();
                    }
                    else
                    {
                        // opening dictionary
                        sharedDictionary.Url = setSharedDictionaryURL;
                        sharedDictionary.Open();
                    }
                }
            }
        }

        #region Shared dictionary operations

        public void closeSharedDictionary()
        {
            // Close is skipped when the link is already closed or closing.
            if (sharedDictionary.Status == ConnectionStatus.Closed)
                return;

            if (sharedDictionary.Status == ConnectionStatus.Closing)
                return;

            sharedDictionary.Close();
        }

        public void openSharedDictionary()
        {
            // Open is skipped when the link is already connected or connecting.
            if (sharedDictionary.Status == ConnectionStatus.Connected)
                return;

            if (sharedDictionary.Status == ConnectionStatus.Connecting)
                return;

            sharedDictionary.Open();
        }

        public SharedDictionary getSharedDictionary()
        {
            return sharedDictionary;
        }

        public Boolean IsOpened
        {
            get
            {
                // A link still connecting counts as not open.
                return (sharedDictionary.Status == ConnectionStatus.Connected);
            }
        }

        #endregion

        /// <summary>
        /// Lazily creates the single instance, since the constructor is private.
        /// </summary>
        public static SharedDictionaryConnection getInstance()
        {
            if (instance == null)
            {
                instance = new SharedDictionaryConnection();
            }
            return instance;
        }

        private void sharedDictionary_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Url is set to the stored address on every close, so the next Open uses the latest
        /// address, or stays empty after an empty address.
        /// </summary>
        private void sharedDictionary_Closed(object sender, EventArgs e)
        {
            // if we should reconnect, opening connection again
            // but only when setSharedDictionaryURL is not empty
            if (setSharedDictionaryURL != "" && reconnectToDictionary == true)
            {
                sharedDictionary.Url = setSharedDictionaryURL;
                // The flag is cleared before Open, so a later close does not reopen.
                reconnectToDictionary = false;

                sharedDictionary.Open();
            }
            else sharedDictionary.Url = setSharedDictionaryURL;
        }
    }
}
