/*
 * Lets a form or designer own the shared-dictionary connection as a component. Every member
 * forwards to the SharedDictionaryConnection obtained from getInstance() when the object is
 * constructed. Both constructors may preset the address from Util.getDefaultServer().
 * openConnection and closeConnection open and close the connection, and disposal also closes it,
 * so the component's lifetime bounds the connection.
 */
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	public class ConnectionManager : System.ComponentModel.Component
	{
		private System.ComponentModel.Container components = null;
        private SharedDictionaryConnection sharedDictionaryConnection = SharedDictionaryConnection.getInstance();
        

        #region Constructors
            public ConnectionManager(System.ComponentModel.IContainer container)
            {
                // Registering with the container lets the container's Dispose reach this
                // component's Dispose, which closes the connection.
                container.Add(this);
                InitializeComponent();
	            // The default server is applied only in the development environment and only when
	            // it is non-empty; otherwise the address stays whatever the connection already
	            // holds.
	            if (Util.InDevelopmentEnvironment) {
                    if (Util.getDefaultServer() != "") {
                        this.SharedDictionaryURL = Util.getDefaultServer();
                    }
	            }
            }

            public ConnectionManager() {
                InitializeComponent();
                if (Util.InDevelopmentEnvironment) {
                    if (Util.getDefaultServer() != "") {
                        this.SharedDictionaryURL = Util.getDefaultServer();
                    }
                }
            }
        #endregion
        #region Properties
        [Description("Address of the shared dictionary.")]
        public string SharedDictionaryURL
        {
            get
            {
                // The address is read back from the dictionary object rather than from a field
                // here, so it reports what the connection actually holds.
                return sharedDictionaryConnection.getSharedDictionary().Url;
            }
            set
            {
                sharedDictionaryConnection.setSharedDictionaryAddress(value);
            }
        }
        #endregion
        #region Clean-up
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
                // The connection is closed only on explicit disposal, after the owned container
                // has been disposed.
                closeConnection();
            }
			base.Dispose( disposing );
		}
        #endregion
        
        /// <summary>
        /// Closes the connection to the shared dictionary.
        /// </summary>
        public void closeConnection() {
            sharedDictionaryConnection.closeSharedDictionary();
        }

        public void openConnection() {
            sharedDictionaryConnection.openSharedDictionary();
        }

		#region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		public MeldaRel.Networking.SharedDictionary getSharedDictionary() {
			return sharedDictionaryConnection.getSharedDictionary();
		}
	}
}
