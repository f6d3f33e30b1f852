using System;
using System.Runtime.CompilerServices;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
	public class TextLCD : PhidgetComponent
	{
        private System.ComponentModel.Container components = null;

        private TextLCDEventHandler TextChangeEvent;

        public TextLCD(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        public TextLCD()
        {
            ///
            /// This call is required by the Windows.Forms Designer.
            ///
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public override Type GetSkinType()
        {
            return typeof(MeldaRel.SharedPhidgets.TextLCDSkin);
        }

        #region properties
        /// <summary>
        /// This property represents the backlight statue of the TextLcd phidget
        /// </summary>
        [System.ComponentModel.Category("LCD Display"), System.ComponentModel.Description("Turns the backlight for this LCD on or off."), System.ComponentModel.Browsable(false)]
		public bool Backlight
		{
			get { return getSharedDictionaryBoolEntry("backlight"); } 
			set { notifySharedDictionary("backlight",value); }
		}

        /// <summary>
        /// This property represents the blinking status of the TextLcd Cursor
        /// </summary>
        [System.ComponentModel.Category("LCD Display"), System.ComponentModel.Description("Sets the cursor's blinking on/off."), System.ComponentModel.Browsable(false)]
        public bool CursorBlink
        {
            get { return getSharedDictionaryBoolEntry("cursorblink"); }
            set { notifySharedDictionary("cursorblink", value); }
        }
        /// <summary>
        /// This property returns the number of rows this item handles.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int NumRows
        {
            get
            {
                return getSharedDictionaryIntEntry("rowcount");
            }
        }

        /// <summary>
        /// This property returns the number of columns this item handles.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int NumColumns
        {
            get
            {
                return getSharedDictionaryIntEntry("columncount");
            }
        }

        /// <summary>
        /// The text currently being displayed by this item. 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Display
        {
            get
            {
                return getSharedDictionaryStringEntry("display");
            }
            set
            {
                // Writes go to display/set while reads come from display. Other clients' changes
                // arrive through display and raise TextChange.
                notifySharedDictionary("display/set", value);
            }
        }
        #endregion

        /// <summary>
        /// Every attach switches the backlight on before subscribers hear of it, whatever it was
        /// set to before.
        /// </summary>
        internal override void OnAttach(EventArgs e)
        {
            // turn on the backlight
            notifySharedDictionary("backlight", true);
            base.OnAttach(e);
        }

        #region Events
        [System.ComponentModel.Description("Occurs when the text value of the display changed.")]
        public event TextLCDEventHandler TextChange
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { TextChangeEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { TextChangeEvent -= value; }
        }

        /// <summary>
        /// Each handler runs on its target's thread when the target is a control that requires
        /// invoking, so UI subscribers can touch controls directly. An exception from one handler
        /// is swallowed so the rest still run.
        /// </summary>
        protected virtual void OnTextChange(TextLCDEventArgs e)
        {
            if (null != TextChangeEvent)
            {
                // The loop walks a snapshot of the handlers, so subscribing or unsubscribing
                // during dispatch does not change this pass.
                Delegate[] invkList = TextChangeEvent.GetInvocationList();
                foreach (TextLCDEventHandler handler in invkList)
                {
                    System.ComponentModel.ISynchronizeInvoke syncer = handler.Target as System.ComponentModel.ISynchronizeInvoke;
                    try
                    {
                        if (syncer != null && syncer.InvokeRequired)
                        {
                            // Invoke blocks until the handler has finished on the owning thread.
                            syncer.Invoke(handler, new object[] { this, e });
                        }
                        else
                            handler(this, e);
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region notifications
        /// <summary>
        /// Handles subscription to the shared dictionay for this phidget
        /// </summary>
        /// <param name="sender">Sender of the notification. </param>
        /// <param name="e">This is the message passed as a variable from
        /// the shared dictionary</param>
        internal override void subscription_Notified(object sender, SubscriptionEventArgs e)
        {
            // decompose the path into various components
            string[] elements = Util.getPathElements(e.Path);
            // Paths need at least five elements: index 2 is the device, 3 the device id, 4 the
            // value name.
            if (elements.Length < 5)
                return;
            string device = elements[2];
            string deviceId = elements[3];
            string valueName = elements[4];

            // On a Remove notification, only the attached entry matters, and it always leads to
            // OnDetach whatever the device.
            if (e.Reason == SubscriptionNotification.Remove)
            {
                // see if it affects us...
                if (valueName == "attached")
                {
                    OnDetach(new EventArgs());
                }
            }
            else
            {
                // Null values are dropped before the bool cast below.
                if (e.Value == null)
                    return;
                if (device == Constants.PHIDGET_TEXTLCD)
                {
                    if (valueName == "attached")
                    {
                        // The attached value must be a boxed bool, or the cast throws.
                        bool attachVal = (bool)e.Value;
                        if (attachVal == true)
                        {
                            OnAttach(new EventArgs());
                        }
                        else
                        {
                            OnDetach(new EventArgs());
                        }
                    }
                    // The attached entry is handled before this check. Every other value is
                    // ignored while detached.
                    if (!Attached)
                        return;
                    // ignore our own updates
                    if (e.Sender == sharedDictionary.Id)
                        return;
                    if (valueName == "display")
                    {
                        Console.WriteLine(e.Path);
                        Console.WriteLine("OnTextChange: " + e.Value); 
                        TextLCDEventArgs args = new TextLCDEventArgs(e.Value.ToString());
                        OnTextChange(args);
                    }
                }
            }
        }
        #endregion
    }
}
