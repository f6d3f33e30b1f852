/*
 * A Windows Forms user control that lists Phidget devices reported by a PhidgetManager in a
 * sortable list view inside a group box labelled "Phidget Manager". The constructor first builds
 * the group box and the manager, with its Attach and Detach events wired. It then builds the list
 * view, its seven columns, the red and green icon list and the sort manager. Devices already in
 * the manager that are not yet attached to a component are replayed through the Attach handler.
 * Later events find a row by serial text and lowercase device name, then update it in place or add
 * a new row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace MeldaRel.SharedPhidgets
{
    /// <summary>
    /// Summary description for PhidgetManagerSkin.
    /// </summary>
    public class PhidgetManagerSkin : UserControl
    {
        /// <summary>
        /// Built in InitializeClass with one comparer type per column, in the same order as the
        /// columns. The serial column sorts as Int32, the version column as double, and the rest as
        /// text.
        /// </summary>
        private ListViewSortManager sortManager;

        private System.Windows.Forms.GroupBox pmGroupBox;
        /// <summary>
        /// Created in InitializeClass rather than in the designer method, so it can only be placed
        /// into pmGroupBox after InitializeComponent has built that group box.
        /// </summary>
        private FadingListView	DevicesListView;
        private System.Windows.Forms.ColumnHeader columnHeader_DeviceType;
        private System.Windows.Forms.ColumnHeader columnHeader_Serial_Number;
        private System.Windows.Forms.ColumnHeader columnHeader_Attached;
        private System.Windows.Forms.ColumnHeader columnHeader_Version;
        private System.Windows.Forms.ColumnHeader columnHeader_Location;
        private System.Windows.Forms.ColumnHeader columnHeader_Owner;
        private System.Windows.Forms.ColumnHeader columnHeader_Keywords;
        /// <summary>
        /// Not added to components, so it is released separately in Dispose. Its Attach and Detach
        /// events feed the two handlers at the end of the class.
        /// </summary>
        private PhidgetManager phidgetManager1;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PhidgetManagerSkin()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Must run after InitializeComponent, because it uses pmGroupBox and phidgetManager1,
            // both of which that method creates.
            InitializeClass();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed members are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                // The manager was never registered with the components container, so disposing the
                // container alone would leave it alive.
                if (phidgetManager1 != null)
                   phidgetManager1.Dispose();
                if(components != null)
                {
                    components.Dispose();
                }
                

            }
            // Runs whether or not disposing is true, so the base control always releases its own
            // handle.
            base.Dispose( disposing );
        }
        private void InitializeClass()
        {
            //
            // DevicesListView
            //
            DevicesListView = new FadingListView();
            // The headers are created before they are added to the list view, so AddRange below
            // receives real objects.
            this.columnHeader_DeviceType = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Serial_Number = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Attached = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Version = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Location = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Owner = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Keywords = new System.Windows.Forms.ColumnHeader();
            this.DevicesListView.AllowColumnReorder = true;
            // Anchoring on all four sides makes the list stretch along with the docked group box
            // when the control is resized.
            this.DevicesListView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            // The order here fixes the sub-item indexes that the handlers read and write: 0 type,
            // 1 serial, 2 attached, 3 version, 4 location, 5 owner, 6 keywords. The sort manager's
            // type array follows the same order.
            this.DevicesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader_DeviceType,
                this.columnHeader_Serial_Number,
                this.columnHeader_Attached,
                this.columnHeader_Version,
                this.columnHeader_Location,
                this.columnHeader_Owner,
                this.columnHeader_Keywords});
            this.DevicesListView.FullRowSelect = true;
            this.DevicesListView.GridLines = true;
            this.DevicesListView.Location = new System.Drawing.Point(16, 24);
            this.DevicesListView.Name = "DevicesListView";
            this.DevicesListView.Size = new System.Drawing.Size(496, 408);
            this.DevicesListView.TabIndex = 0;
            // Details view is required for the column headers and sub-items to be shown.
            this.DevicesListView.View = System.Windows.Forms.View.Details;
            // 
            // Fading colors
            // 
            this.DevicesListView.AddColor = Color.Green;
            this.DevicesListView.ChangeColor = Color.Green;
            this.DevicesListView.DeleteColor = Color.Red;
            this.DevicesListView.FadingTime = 10;
            this.DevicesListView.ForeColor = Color.Black;
            // 
            // columnHeader_DeviceType
            // 
            this.columnHeader_DeviceType.Text = "Device Type";
            this.columnHeader_DeviceType.Width = 150;
            // 
            // columnHeader_Serial_Number
            // 
            this.columnHeader_Serial_Number.Text = "Serial";
            this.columnHeader_Serial_Number.Width = 70;
            // 
            // columnHeader_Attached
            // 
            this.columnHeader_Attached.Text = "Attached";
            this.columnHeader_Attached.Width = 60;
            // 
            // columnHeader_Version
            // 
            this.columnHeader_Version.Text = "Version";
            this.columnHeader_Version.Width = 60;
            // 
            // columnHeader_Location
            // 
            this.columnHeader_Location.Text = "Location";
            this.columnHeader_Location.Width = 100;
            // 
            // columnHeader_Owner
            // 
            this.columnHeader_Owner.Text = "Owner";
            this.columnHeader_Owner.Width = 100;
            // 
            // columnHeader_Keywords
            // 
            this.columnHeader_Keywords.Text = "Keywords";
            this.columnHeader_Keywords.Width = 160;
            // 
            // pmGroupBox
            // 
            this.pmGroupBox.Controls.Add(this.DevicesListView);

            //These lines of code just load the icons for the listview
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The names must match the embedded resource names exactly. If a name is wrong, the
            // stream is null and the Bitmap constructor below throws, so construction of the whole
            // control fails.
            System.IO.Stream iconGreen = assembly.GetManifestResourceStream("MeldaRel.SharedPhidgets.IconGreen.gif");
            System.IO.Stream iconRed = assembly.GetManifestResourceStream("MeldaRel.SharedPhidgets.IconRed.gif");
            Bitmap bitmapGreen = new Bitmap(iconGreen);
            Bitmap bitmapRed = new Bitmap(iconRed);
            ImageList imageList = new ImageList();
            // The order of adding sets the image indexes: red is 0 and means detached, green is 1
            // and means attached. The handlers assign ImageIndex 0 and 1 relying on this order.
            imageList.Images.Add(bitmapRed);//This is the icon for dissconected
            imageList.Images.Add(bitmapGreen);//icon for conected
            DevicesListView.SmallImageList = imageList;


            //Create the sortManager
            sortManager = new ListViewSortManager(DevicesListView,
                                        new System.Type[] {typeof(ListViewTextSort),
                                                     typeof(ListViewInt32Sort),
                                                      typeof(ListViewTextSort),
                                                      typeof(ListViewDoubleSort),
                                                      typeof(ListViewTextSort),
                                                      typeof(ListViewTextSort),
                                                      typeof(ListViewTextSort)});

            //For Already attached Phidgets
            foreach(PhidgetDevice pd in phidgetManager1.Devices)
            {
                // if the device is not already in the list
                if(!pd.AttachedToComponent)
                    phidgetManager1_Attach(null,new PhidgetManagerEventArgs(pd));
            }
        }
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pmGroupBox = new System.Windows.Forms.GroupBox();
            this.phidgetManager1 = new MeldaRel.SharedPhidgets.PhidgetManager();
            this.pmGroupBox.SuspendLayout();
            this.SuspendLayout();

            this.pmGroupBox.Dock = DockStyle.Fill;

            this.pmGroupBox.Location = new System.Drawing.Point(0, 0);
            this.pmGroupBox.Name = "pmGroupBox";
            this.pmGroupBox.Size = new System.Drawing.Size(528, 448);
            this.pmGroupBox.TabIndex = 0;
            this.pmGroupBox.TabStop = false;
            this.pmGroupBox.Text = "Phidget Manager";
            // 
            // phidgetManager1
            // 
            this.phidgetManager1.Enabled = true;
            this.phidgetManager1.Attach += new MeldaRel.SharedPhidgets.PhidgetManagerEventHandler(this.phidgetManager1_Attach);
            this.phidgetManager1.Detach += new MeldaRel.SharedPhidgets.PhidgetManagerEventHandler(this.phidgetManager1_Detach);
            // 
            // PhidgetManagerSkin
            // 
            this.Controls.Add(this.pmGroupBox);
            this.Name = "PhidgetManagerSkin";
            this.Size = new System.Drawing.Size(528, 448);
            this.pmGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    
        /// <summary>
        /// Returns the same list view the control displays, so a host can adjust it directly.
        /// </summary>
        public FadingListView getListView()
        {
            return DevicesListView;
        }

        //Implemention of the Attach and Detach method
        private void phidgetManager1_Attach(object sender, PhidgetManagerEventArgs e)
        {
            // create a ListViewItem to add to the list view
            PhidgetDevice pd = e.PhidgetDevice;
            // The name is lowercased so that the text stored in column 0 and the text compared
            // against it use the same form. The Detach handler lowercases in the same way.
            string deviceType = pd.Name.ToLower();
            int serialNumber = pd.SerialNumber;
            bool attached = pd.Attached;
            float version = pd.Version;
            string location = pd.Location;
            string owner = pd.Owner;
            string keywords = pd.Keywords;

            // Stays false unless some existing row matches on both serial and type. When it stays
            // false, a new row is added below.
            bool found = false;
            ListViewItem lvi;
            //Search the listView for the Phidget, if we found it, change the status
            if(DevicesListView.Items.Count>0)
            foreach(ListViewItem l in DevicesListView.Items)
            {
                // A row matches only when both the serial and the type text agree. For example,
                // serial 12345 becomes "12345" and is compared with column 1. The loop does not
                // stop at the first match, so every matching row is processed.
                if(l.SubItems[1].Text==""+serialNumber && l.SubItems[0].Text==deviceType)//it's already in the Listview
                {
                    // If the event reports a device that is not attached, a matching row is left
                    // unchanged. Only found is set, which still prevents a duplicate row from
                    // being added.
                    if (attached)
                    {
                        l.ImageIndex=1;//Change the Icon
                        // Concatenating with an empty string gives "True", the same text that a
                        // new row would hold for an attached device.
                        l.SubItems[2].Text = ""+true;//
                        // The float becomes its default string form, for example 1.5f gives "1.5".
                        // The sort manager later parses this text as a double.
                        l.SubItems[3].Text = ""+version;
                        l.SubItems[4].Text = location;
                        l.SubItems[5].Text = owner;
                        l.SubItems[6].Text = keywords;
                        DevicesListView.ChangeItemAttach(l);
                    }
                    // To know if we found the Phidget
                    found = true;
               }
            }
            // No existing row matched, so a fresh row is built. Its sub-items are added in the
            // same order as the columns.
            if(!found)
            {
                //Phidget was not on the listView, so we add it:
                lvi=null;
                if(attached)
                {
                    // Image index 1 is the green icon, because green was the second image added to
                    // the list.
                    lvi = new ListViewItem(deviceType, 1); // list index == 1 
                }
                else
                {
                    lvi = new ListViewItem(deviceType, 0); // list index == 0
                }

                lvi.SubItems.Add (""+serialNumber); 
                lvi.SubItems.Add (""+attached);
                lvi.SubItems.Add (""+version);
                lvi.SubItems.Add (location);
                lvi.SubItems.Add (owner);
                lvi.SubItems.Add (keywords);
                DevicesListView.AddItem(lvi);
                // A row that is new and not attached is first added and then passed to
                // ChangeItemDetach as well.
                if(!attached)
                    DevicesListView.ChangeItemDetach(lvi);//Change the Icon to de Dissconnected one
            }
        }
        //So, the Phidget was dissconnected: if it is in the list, mark it as detached,
        //otherwise add it to the list
        private void phidgetManager1_Detach(object sender, PhidgetManagerEventArgs e)
        {
            // create a ListViewItem to add to the list view
            PhidgetDevice pd = e.PhidgetDevice;
            // Lowercased in the same way as in the Attach handler, so rows created by either
            // handler match in later events.
            string deviceType = pd.Name.ToLower();
            int serialNumber = pd.SerialNumber;
            bool attached = pd.Attached;
            float version = pd.Version;
            string location = pd.Location;
            string owner = pd.Owner;
            string keywords = pd.Keywords;


            //search if it's already in the listView
            bool found = false;
            ListViewItem lvi;
            if(DevicesListView.Items.Count>0)
                foreach(ListViewItem l in DevicesListView.Items)
            {
                // Matching uses the same serial-and-type rule as the Attach handler. Every
                // matching row is set to the red icon and "False", whatever pd.Attached reports.
                if(l.SubItems[1].Text==""+serialNumber && l.SubItems[0].Text==deviceType)//it's already in the list
                {
                        l.ImageIndex=0;//Change the Icon
                        l.SubItems[2].Text=""+false;
                        DevicesListView.ChangeItemDetach(l);
                        found = true;
                    
                }
            }

            // The device had no row yet, so one is added with the red icon. Here the Attached
            // column takes pd.Attached as reported, whereas a matched row above is always set to
            // False.
            if(!found)
            {
                 lvi = new ListViewItem(deviceType, 0); // list index == 0 
                lvi.SubItems.Add (""+serialNumber) ;
                lvi.SubItems.Add (""+attached);
                lvi.SubItems.Add (""+version);
                lvi.SubItems.Add (location);
                lvi.SubItems.Add (owner);
                lvi.SubItems.Add (keywords);
                 DevicesListView.AddItem(lvi);
           }
        }
    }
}
