/*
 * Collects the address of a device and a numeric password for the wizard, and stores them in
 * WizardParameter once Validate accepts them. In auto mode the refresh button starts a search on
 * the finder object. Its StartWait and StopWait events lock the inputs and show a marquee bar, and
 * when the search ends the drop-down is filled from the XML text the finder returns. In manual
 * mode the four octet boxes are used, and focus moves between them on a third digit or a typed
 * dot. _curMode remembers the radio-button choice so UpdateUI can restore it after a search, and
 * the UI-touching helpers re-enter themselves on the UI thread through Invoke. Initialize must
 * have created the finder before the refresh button's handler runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Janus.Windows.GridEX.EditControls;

namespace calravia.BtESUWizard.steps
{
    /// <summary>
    /// Wizard step that collects the device address, either picked from a network-discovery list or
    /// typed as four octets, plus the numeric access password. Validate stores both in
    /// WizardParameter for later steps.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class StepEthernet : UserControl, IStep, IDisposable, calravia.BtESUWizard.internationalization.LocalizedObj
    {
        #region vars
        /// <summary>
        /// Container for non-control components; Dispose(bool) disposes it only when it is
        /// non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Janus.Windows.EditControls.UIGroupBox groupAddress;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelDescrAddress;
        private System.Windows.Forms.Label label3;
        private Janus.Windows.EditControls.UIButton uiButtonRefreshUPNPList;
        private System.Windows.Forms.RadioButton radioButtonAuto;
        private System.Windows.Forms.RadioButton radioButtonManual;
        private Janus.Windows.GridEX.EditControls.EditBox editBoxIp4;
        private Janus.Windows.GridEX.EditControls.EditBox editBoxIp3;
        private Janus.Windows.GridEX.EditControls.EditBox editBoxIp2;
        private Janus.Windows.GridEX.EditControls.EditBox editBoxIp1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ProgressBar progressBarUPNP;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel3;
        private Janus.Windows.EditControls.UIComboBox uiComboUPNPDevices;
        private System.Windows.Forms.Panel panel4;
        private Janus.Windows.GridEX.EditControls.EditBox editBoxPWDOpen;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label labelOpenPwd;

        private calravia.BtESUWizard.service.StepManager sm;

        /// <summary>
        /// Created by Initialize on first show and reused by every later search.
        /// IDisposable.Dispose sets it back to null, which also turns UnassignEventHandlers into a
        /// no-op.
        /// </summary>
        private CalraVia.Common.BtDRAF.BtDRAF _upnpFinder = null;
        /// <summary>
        /// Fixed for this class; GetStepName returns it unchanged.
        /// </summary>
        private Step _stepName = Step.Ethernet;

        /// <summary>
        /// Written only through SetFirst and read back by IsFirst.
        /// </summary>
        private Boolean _isFirst = false;

        /// <summary>
        /// Enable pattern for the inputs. allDisabled is used while a search runs, and undefined
        /// enables everything.
        /// </summary>
        enum UIMode:int 
        {
            /// <summary>
            /// Being zero, this is also the value _curMode holds before either radio button has
            /// fired.
            /// </summary>
            undefined=0,
            ip_autoDetect,
            ip_Manual,
            allDisabled
        }
        /// <summary>
        /// The mode last chosen by the radio buttons, restored after a search ends.
        /// </summary>
        UIMode _curMode = UIMode.undefined;
        #endregion

        #region constructor
        /// <summary>
        /// Localize must follow InitializeComponent because it writes to controls created there.
        /// Checking Manual fires its CheckedChanged, which sets _curMode to ip_Manual.
        /// </summary>
        public StepEthernet(calravia.BtESUWizard.service.StepManager sm)
        {
            // Stored before InitializeComponent runs, so it is set even if control creation fails
            // later.
            this.sm = sm;

            InitializeComponent();
            Localize();

            radioButtonManual.Checked = true;

            // Skipped when no theme parser is set. It runs after InitializeComponent and Localize,
            // so the controls it is given already exist and already carry their localized text.
            if(calravia.BtESUWizard.utility.GenericUtility.ThemeParser != null)
                calravia.BtESUWizard.utility.GenericUtility.ThemeParser.ApplyTheme(this);
        }
        #endregion

        #region assign\unassign eventhandler
        /// <summary>
        /// Assumes _upnpFinder exists. Initialize creates it when the step first becomes visible,
        /// and the refresh button is only reachable after that.
        /// </summary>
        private void AssignEventHandlers()
        {
            // Each call adds one more delegate to each event. Two calls without
            // UnassignEventHandlers in between would make both handlers run twice per event.
            _upnpFinder.StartWait += new CalraVia.Common.BtDRAF.StartWaitHandler(_upnpFinder_StartWait);
            _upnpFinder.StopWait += new CalraVia.Common.BtDRAF.StopWaitHandler(_upnpFinder_StopWait);

        }
        /// <summary>
        /// Tolerates a null finder, so UnInit can be called before the step was ever shown.
        /// </summary>
        private void UnassignEventHandlers()
        {
            if (_upnpFinder != null)
            {
                // A new delegate over the same target and method compares equal, so this removes
                // the instance added in AssignEventHandlers.
                _upnpFinder.StartWait -= new CalraVia.Common.BtDRAF.StartWaitHandler(_upnpFinder_StartWait);
                _upnpFinder.StopWait -= new CalraVia.Common.BtDRAF.StopWaitHandler(_upnpFinder_StopWait);
            }
        }
        #endregion

        #region wait
        /// <summary>
        /// Forwards the finder's event to StopWait, which also decides the thread to run on.
        /// </summary>
        void _upnpFinder_StopWait()
        {
            StopWait();
        }
        /// <summary>
        /// Parameterless delegate used to pass StartWait and StopWait to Invoke.
        /// </summary>
        private delegate void SafeStartStopWait();
        private void StopWait()
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StopWait] start");
            // A hidden step ignores the finder's event. Everything below is skipped too: the
            // handlers stay attached, the running flag is not cleared and the list is not
            // reloaded.
            if (!Visible)
            {
                return;
            }

            // Finder events can arrive off the UI thread. Invoke runs this same method on the UI
            // thread and blocks until it finishes, and that second pass takes the else branch.
            if (InvokeRequired)
            {
                SafeStartStopWait s = new SafeStartStopWait(StopWait);
                Invoke( s );
            }
            else
            {
                // Goes back from allDisabled to whichever mode the radio buttons last chose.
                UpdateUI(_curMode);

                // Mirrors the SetRunning(true) in StartWait, so the shared flag covers exactly the
                // span of one search.
                calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(false);
                ChangeCursor(System.Windows.Forms.Cursors.Default);
                progressBarUPNP.Visible = false;
                // Handlers are detached after every search and attached again by StartUPNPFinder.
                // The refresh button stays disabled during a search, so they are attached at most
                // once at a time.
                UnassignEventHandlers();

                // Reads the results only after the search has ended and only on the UI thread,
                // because GetDevices fills the combo directly.
                GetDevices();
            }
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StopWait] start");
        }
        void _upnpFinder_StartWait()
        {
            StartWait();
        }

        private void StartWait()
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StartWait] start");
            // Same hidden-step rule as StopWait: the UI is not disabled and the running flag is
            // not set.
            if (!Visible)
            {
                calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StartWait] !visible - end");
                return;
            }

            if (InvokeRequired)
            {
                SafeStartStopWait s = new SafeStartStopWait(StartWait);
                Invoke(s);
            }
            else
            {
                // The flag is set before the inputs are locked, so it is already true when the UI
                // changes.
                calravia.BtESUWizard.parameters.WizardParametersManager.GetInstance().SetRunning(true);
                ChangeCursor(System.Windows.Forms.Cursors.WaitCursor);

                // Locks every input, including the radio buttons, so neither the mode nor the list
                // can change while a search runs.
                UpdateUI(UIMode.allDisabled);
                
                // The bar uses the Marquee style, so it animates without any progress value.
                // StopWait hides it again.
                progressBarUPNP.Visible = true;
                progressBarUPNP.Enabled = true;
                
            }
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StartWait] end");
        }
        #endregion

        #region interface
        /// <summary>
        /// Always Step.Ethernet, the value _stepName is given at declaration.
        /// </summary>
        public Step GetStepName()
        {
            return _stepName;
        }
        public bool IsFirst()
        {
            return _isFirst;
        }
        public bool SetFirst(bool isFirst)
        {
            // Returns the value just assigned.
            return _isFirst = isFirst;

        }
        /// <summary>
        /// Hard-coded, so this step never reports itself as the last one.
        /// </summary>
        public bool IsLast()
        {
            return false;
        }

        /// <summary>
        /// Only detaches the finder's handlers. The finder object itself is kept for the next show.
        /// </summary>
        public void UnInit()
        {
            UnassignEventHandlers();
        }
        #endregion

        #region visibility changed
        //[04-08-2011]: Inizializzazioni all'apertura dello step, per motivi di tempistiche di lancio
        private void StepEthernet_VisibleChanged(object sender, EventArgs e)
        {
            // Runs every time the step is shown, not only once. The checks inside keep repeat
            // calls harmless.
            if (Visible)
            {
                Initialize();
            }
        }
        #endregion 

        #region initialize\startUPNP
        /// <summary>
        /// Runs on every show. The finder is created only while the field is null, so repeated
        /// calls create no further objects.
        /// </summary>
        public void Initialize()
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][Initialize] start");

            // The constructor already checks Manual, so this only acts if both buttons were
            // cleared later.
            if (!radioButtonAuto.Checked && !radioButtonManual.Checked)
            {
                radioButtonManual.Checked = true;
            }
            if (_upnpFinder == null)
            {
                // A step that is hidden and shown again keeps this same finder and whatever it
                // found earlier.
                _upnpFinder = new CalraVia.Common.BtDRAF.BtDRAF();
            }
            // Keeps the octet boxes and their dot labels in left-to-right order.
            flowLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][Initialize] end");
        }
        /// <summary>
        /// Handlers must be attached before Refresh, or a StartWait raised during the call would be
        /// missed.
        /// </summary>
        private void StartUPNPFinder()
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StartUPNPFinder] start");
            AssignEventHandlers();
            // Starts the search. The list is filled only later, when the finder raises StopWait
            // and StopWait calls GetDevices.
            _upnpFinder.Refresh();
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][StartUPNPFinder] end");
        }
        #endregion

        #region validate
        /// <summary>
        /// The address is checked first and the password second, and each failure shows its own
        /// message and returns false. If the address is accepted but the password is not,
        /// WizardParameter.IPAddress has already been written with the new value.
        /// </summary>
        public bool Validate()
        {
            if (radioButtonManual.Checked)
            {
                //valido IP
                int val = -1;
                // Starts true so the first && evaluates its TryParse.
                bool b = true;
                // && keeps b false once any check fails, and every later TryParse is then skipped.
                // val is reused, so each range test reads the octet parsed just before it.
                b = b && Int32.TryParse(editBoxIp1.Text, out val);
                // Example: texts "10", "0", "0", "256" all parse, but the last range test fails on
                // 256, so b ends false. An empty box fails at its TryParse instead.
                b = b && val > -1 && val < 256;
                b = b && Int32.TryParse(editBoxIp2.Text, out val);
                b = b && val > -1 && val < 256;
                b = b && Int32.TryParse(editBoxIp3.Text, out val);
                b = b && val > -1 && val < 256;
                b = b && Int32.TryParse(editBoxIp4.Text, out val);
                b = b && val > -1 && val < 256;

                if (!b)
                {
                    MessageBox.Show(calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.msg.ipNoCorrect"),
                                    calravia.BtESUWizard.utility.GenericUtility.RM.GetString("gen.msg.attention"), 
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Exclamation);
                    return false;
                }
                calravia.BtESUWizard.parameters.WizardParameter.IPAddress = string.Format("{0}.{1}.{2}.{3}", editBoxIp1.Text, editBoxIp2.Text, editBoxIp3.Text, editBoxIp4.Text);
            }
            else
            {
                // Tests only whether the list has entries. GetDevices fills it only from a
                // finished search, so auto mode without a search ends here.
                if (uiComboUPNPDevices.Items.Count == 0)
                {
                    MessageBox.Show(calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.noDeviceUPNP"),
                                    calravia.BtESUWizard.utility.GenericUtility.RM.GetString("gen.msg.attention"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                        return false;
                }
                // Takes the selected entry. GetDevices preselects index 0 whenever the list is
                // non-empty.
                calravia.BtESUWizard.parameters.WizardParameter.IPAddress = (uiComboUPNPDevices.SelectedValue as UPNPItem).IpAddress;
            }
            
            // Only the success of the parse is used; the number in v is never read.
            int v = -1;
            bool b1 = Int32.TryParse(editBoxPWDOpen.Text, out v);
            // The length test is on the raw text and overrides a successful parse. "1234" is
            // rejected as too short and "12a45" fails TryParse. Nine digits always fit in Int32,
            // since 999999999 is below 2147483647, so a digit-only text of 5 to 9 characters
            // always passes. The box's MaxLength of 50 does not limit this.
            if (editBoxPWDOpen.Text.Length < 5 || editBoxPWDOpen.Text.Length > 9)
            {
                b1 = false;
            }

            if (!b1)
            {
                MessageBox.Show(calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.msg.pwdNoCorrct"),
                                calravia.BtESUWizard.utility.GenericUtility.RM.GetString("gen.msg.attention"), 
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return false;
            }
            // The text is stored as typed, so leading zeros survive. "00123" is kept as "00123",
            // not as 123.
            calravia.BtESUWizard.parameters.WizardParameter.PasswordOpen = editBoxPWDOpen.Text;
            
            
            
            // Reached only after both the address and the password have been stored.
            return true;
        }
        #endregion

        #region localize
        /// <summary>
        /// Replaces the placeholder texts set in InitializeComponent, which begin with '$', with
        /// strings read through RM. The constructor calls it right after InitializeComponent.
        /// </summary>
        public void Localize()
        {
            this.groupAddress.Text = calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.caption");

            labelDescrAddress.Text = calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.info");
            labelOpenPwd.Text = calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.pwdOpen");

            radioButtonAuto.Text = calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.radioButtonAuto");
            radioButtonManual.Text = calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.radioButtonManual");

        }
        #endregion

        #region gestione UI IP
        private void editBoxIp1_TextChanged(object sender, EventArgs e)
        {
            // With MaxLength 3, a third digit completes the octet, so focus moves on by itself.
            // The fourth box has no such handler, so focus stays there.
            if (editBoxIp1.Text.Length >= 3)
            {
                editBoxIp2.Focus();
            }
        }

        private void editBoxIp2_TextChanged(object sender, EventArgs e)
        {
            // Pasting three characters changes Text as well, so it triggers the same jump as
            // typing them.
            if (editBoxIp2.Text.Length >= 3)
            {
                editBoxIp3.Focus();
            }
        }

        private void editBoxIp3_TextChanged(object sender, EventArgs e)
        {
            if (editBoxIp3.Text.Length >= 3)
            {
                editBoxIp4.Focus();
            }
        }

        /// <summary>
        /// Same rule for every octet box: the dot acts as a separator key, not as input.
        /// </summary>
        private void editBoxIp1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A typed '.' jumps to the next octet and is marked handled, so it never enters the
            // number box.
            if (e.KeyChar == '.')
            {
                editBoxIp2.Focus();
                e.Handled = true;
            }
        }

        private void editBoxIp2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                editBoxIp3.Focus();
                e.Handled = true;
            }
        }

        private void editBoxIp3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                editBoxIp4.Focus();
                e.Handled = true;
            }
        }

        private void editBoxIp4_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                // From the last octet, '.' wraps back to the first.
                editBoxIp1.Focus();
                e.Handled = true;
            }
        }

        #endregion

        #region event handling
        /// <summary>
        /// The only caller of StartUPNPFinder. StartWait disables this button, so a second click
        /// cannot start an overlapping search.
        /// </summary>
        private void uiButtonRefreshUPNPList_Click(object sender, EventArgs e)
        {
            StartUPNPFinder();
        }
        #endregion

        #region UPNP finder
        /// <summary>
        /// Runs from StopWait on the UI thread. WizardParameter.DeviceID is read at the moment the
        /// search ends, not when it starts.
        /// </summary>
        private void GetDevices()
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][GetDevices] start");
            // Clearing first means the list holds only the latest result. If LoadXml throws below,
            // the list stays empty.
            uiComboUPNPDevices.Items.Clear();
            // The reply is XML text with <device> elements, each carrying friendlyname, mac and ip
            // children.
            string devices = _upnpFinder.GetDevices("ModelName", calravia.BtESUWizard.parameters.WizardParameter.DeviceID);


            XmlDocument verifica = new XmlDocument();
            // Malformed XML throws XmlException here, and this method does not catch it.
            verifica.LoadXml(devices);

            XmlNodeList devices_list = verifica.GetElementsByTagName("device");
            // Overwritten for each accepted device, so they hold values only while the current
            // item is built.
            string friendlyName = string.Empty;
            string macAddress = string.Empty;
            string ip_address = string.Empty;
            UPNPItem item;
            // Example: three device elements where one has an empty mac give two list items.
            foreach (XmlNode device in devices_list)
            {
                // Entries missing any of the three children, or having an empty one, are left out
                // of the list.
                if (device.SelectSingleNode("friendlyname") != null && !String.IsNullOrEmpty(device.SelectSingleNode("friendlyname").InnerText) &&
                   device.SelectSingleNode("mac") != null && !String.IsNullOrEmpty(device.SelectSingleNode("mac").InnerText) &&
                   device.SelectSingleNode("ip") != null && !String.IsNullOrEmpty(device.SelectSingleNode("ip").InnerText))
                {
                    friendlyName = device.SelectSingleNode("friendlyname").InnerText;
                    macAddress = device.SelectSingleNode("mac").InnerText;
                    ip_address = device.SelectSingleNode("ip").InnerText;

                    item = new UPNPItem(friendlyName, macAddress, ip_address);
                    uiComboUPNPDevices.Items.Add(item);
                }
            }

            // Briefly enables every input. The UpdateUI(_curMode) call at the end narrows this
            // again, after the possible message box.
            UpdateUI(UIMode.undefined);

            if (uiComboUPNPDevices.Items.Count >= 1)
            {
                // Preselects the first device so Validate finds a selection without user action.
                uiComboUPNPDevices.SelectedIndex = 0;
            }

            // Warns right after the search. Validate shows the same message again if the user
            // proceeds in auto mode with the list still empty.
            if (uiComboUPNPDevices.Items.Count == 0)
            {
                MessageBox.Show(calravia.BtESUWizard.utility.GenericUtility.RM.GetString("steps.StepEthernet.noDeviceUPNP"),
                                calravia.BtESUWizard.utility.GenericUtility.RM.GetString("gen.msg.attention"), 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Exclamation);
            }

            // Restores the enable pattern of the chosen radio button, as StopWait already did
            // before calling this method.
            UpdateUI(_curMode);
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][GetDevices] end");
        }
        #endregion

        #region UI updates
        /// <summary>
        /// Matches UpdateUI's signature so the mode can be passed through Invoke's argument array.
        /// </summary>
        private delegate void SafeUpdateUI(UIMode mode);
        /// <summary>
        /// Safe to call from any thread. Off the UI thread it re-invokes itself through Invoke with
        /// the same mode.
        /// </summary>
        private void UpdateUI(UIMode mode)
        {
            if (InvokeRequired)
            {
                calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] InvokeRequired - start");
                SafeUpdateUI s = new SafeUpdateUI(UpdateUI);
                Invoke(s, new object[] { mode });
                calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] InvokeRequired - end");
            }
            else
            {
                calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] no InvokeRequired - start");
                // Every case sets the same ten controls, so the result depends only on the mode
                // passed in, never on the previous state.
                switch (mode)
                {
                    // The only mode that disables the password label together with the boxes.
                    case UIMode.allDisabled:
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] allDisabled - start");
                        uiComboUPNPDevices.Enabled = false;
                        uiButtonRefreshUPNPList.Enabled = false;
                        editBoxIp1.Enabled = false;
                        editBoxIp2.Enabled = false;
                        editBoxIp3.Enabled = false;
                        editBoxIp4.Enabled = false;
                        editBoxPWDOpen.Enabled = false;
                        radioButtonAuto.Enabled = false;
                        radioButtonManual.Enabled = false;
                        labelOpenPwd.Enabled = false;
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] allDisabled - end");
                        break;
                    // Auto mode disables the octet boxes, and manual mode below disables the list
                    // and refresh. The password stays enabled in both.
                    case UIMode.ip_autoDetect:
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] ip_autoDetect - start");
                        uiComboUPNPDevices.Enabled = true;
                        uiButtonRefreshUPNPList.Enabled = true;
                        editBoxIp1.Enabled = false;
                        editBoxIp2.Enabled = false;
                        editBoxIp3.Enabled = false;
                        editBoxIp4.Enabled = false;
                        editBoxPWDOpen.Enabled = true;
                        radioButtonAuto.Enabled = true;
                        radioButtonManual.Enabled = true;
                        labelOpenPwd.Enabled = true;
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] ip_autoDetect - end");
                        break;
                    case UIMode.ip_Manual:
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] ip_Manual - start");
                        uiComboUPNPDevices.Enabled = false;
                        uiButtonRefreshUPNPList.Enabled = false;
                        editBoxIp1.Enabled = true;
                        editBoxIp2.Enabled = true;
                        editBoxIp3.Enabled = true;
                        editBoxIp4.Enabled = true;
                        editBoxPWDOpen.Enabled = true;
                        radioButtonAuto.Enabled = true;
                        radioButtonManual.Enabled = true;
                        labelOpenPwd.Enabled = true;
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] ip_Manual - end");
                        break;
                    // Covers undefined: every input enabled at once.
                    default:
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] default - start");
                        uiComboUPNPDevices.Enabled = true;
                        uiButtonRefreshUPNPList.Enabled = true;
                        editBoxIp1.Enabled = true;
                        editBoxIp2.Enabled = true;
                        editBoxIp3.Enabled = true;
                        editBoxIp4.Enabled = true;
                        editBoxPWDOpen.Enabled = true;
                        radioButtonAuto.Enabled = true;
                        radioButtonManual.Enabled = true;
                        labelOpenPwd.Enabled = true;
                        calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] default - end");
                        break;
                }
                calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][UpdateUI] no InvokeRequired - end");
            }
        }
        #endregion

        #region radiobutton checkchanged
        /// <summary>
        /// Switching to auto only changes which inputs are enabled. It does not start a search, so
        /// the list keeps the result of the last one.
        /// </summary>
        private void radioButtonAuto_CheckedChanged(object sender, EventArgs e)
        {
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][radioButtonAuto_CheckedChanged] start");
            // CheckedChanged fires both for the button being cleared and for the one being
            // checked. Only the checked one sets the mode.
            if ((sender as RadioButton).Checked)
            {
                _curMode = UIMode.ip_autoDetect;
                UpdateUI(_curMode);
            }
            calravia.BtESUWizard.utility.GenericUtility.MyLogger.Log("[StepEthernet][radioButtonAuto_CheckedChanged] end");
        }

        /// <summary>
        /// Same rule as the auto handler, without logging. The constructor's Checked = true reaches
        /// this handler and sets _curMode to ip_Manual.
        /// </summary>
        private void radioButtonManual_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                _curMode = UIMode.ip_Manual;
                UpdateUI(_curMode);
            }
        }
        #endregion

        private void uiComboUPNPDevices_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Attached to the group box's Click in InitializeComponent. It has an empty body, so
        /// clicks there have no effect.
        /// </summary>
        private void groupAddress_Click(object sender, EventArgs e)
        {

        }

        #region dispose
        /// <summary>
        /// Explicit interface implementation, reached only through an IDisposable reference.
        /// Calling Dispose() on the class type goes to the Component method instead.
        /// </summary>
        void IDisposable.Dispose()
        {
            // The combo is emptied and disposed by hand before base disposal. After the field is
            // set to null, no member that uses the combo may run.
            uiComboUPNPDevices.Items.Clear();
            uiComboUPNPDevices.Dispose();
            uiComboUPNPDevices = null;
            // Only drops the reference; the event subscriptions are not removed here.
            _upnpFinder = null;
            GC.Collect();
            // Goes through the override below, which disposes components and then calls the base
            // implementation for the remaining controls.
            Dispose(true);
        }
        #endregion

        #region threadsafe cursor method
        private delegate void SafeChangeCursorCallBack(System.Windows.Forms.Cursor cursor);
        /// <summary>
        /// Same Invoke pattern as UpdateUI. Child controls without a cursor of their own show this
        /// control's cursor, so the wait cursor covers the whole step.
        /// </summary>
        private void ChangeCursor(System.Windows.Forms.Cursor c)
        {
            if (InvokeRequired)
            {
                SafeChangeCursorCallBack sccc = new SafeChangeCursorCallBack(ChangeCursor);
                Invoke(sccc, new object[] { c });
            }
            else
            {
                Cursor = c;
            }

        }

        #endregion

        /// <summary>
        /// disposing is true on an explicit dispose and false from a finalizer, in which case only
        /// the base call runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a table with three columns and four rows inside the group box. Row 0
        /// holds the auto radio, the device list and the refresh button, row 1 the manual radio and
        /// the octet boxes with dot labels, and row 2 the password label and box. In row 3 the
        /// progress bar spans all three columns. The octet boxes get MaxLength 3 and the password
        /// box MaxLength 50. All four octet boxes get a KeyPress handler, but only the first three
        /// get TextChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepEthernet));
            this.groupAddress = new Janus.Windows.EditControls.UIGroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.progressBarUPNP = new System.Windows.Forms.ProgressBar();
            this.radioButtonAuto = new System.Windows.Forms.RadioButton();
            this.uiButtonRefreshUPNPList = new Janus.Windows.EditControls.UIButton();
            this.radioButtonManual = new System.Windows.Forms.RadioButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.editBoxIp1 = new Janus.Windows.GridEX.EditControls.EditBox();
            this.label6 = new System.Windows.Forms.Label();
            this.editBoxIp2 = new Janus.Windows.GridEX.EditControls.EditBox();
            this.label4 = new System.Windows.Forms.Label();
            this.editBoxIp3 = new Janus.Windows.GridEX.EditControls.EditBox();
            this.label5 = new System.Windows.Forms.Label();
            this.editBoxIp4 = new Janus.Windows.GridEX.EditControls.EditBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.uiComboUPNPDevices = new Janus.Windows.EditControls.UIComboBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.editBoxPWDOpen = new Janus.Windows.GridEX.EditControls.EditBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.labelOpenPwd = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelDescrAddress = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.groupAddress)).BeginInit();
            this.groupAddress.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupAddress
            // 
            this.groupAddress.Controls.Add(this.tableLayoutPanel1);
            this.groupAddress.Controls.Add(this.panel1);
            this.groupAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupAddress.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupAddress.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupAddress.Location = new System.Drawing.Point(0, 0);
            this.groupAddress.Name = "groupAddress";
            this.groupAddress.Size = new System.Drawing.Size(594, 297);
            this.groupAddress.TabIndex = 10;
            this.groupAddress.Tag = "plugInForm/groupBox";
            this.groupAddress.Text = "$Parametri Ethernet";
            this.groupAddress.VisualStyle = Janus.Windows.UI.Dock.PanelVisualStyle.Office2003;
            this.groupAddress.Click += new System.EventHandler(this.groupAddress_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 43.62472F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 56.37528F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 46F));
            this.tableLayoutPanel1.Controls.Add(this.radioButtonAuto, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiButtonRefreshUPNPList, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonManual, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.progressBarUPNP, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel4, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel5, 0, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 101);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(565, 151);
            this.tableLayoutPanel1.TabIndex = 23;
            // 
            // progressBarUPNP
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.progressBarUPNP, 3);
            this.progressBarUPNP.Location = new System.Drawing.Point(3, 114);
            this.progressBarUPNP.Name = "progressBarUPNP";
            this.progressBarUPNP.Size = new System.Drawing.Size(559, 26);
            this.progressBarUPNP.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBarUPNP.TabIndex = 40;
            this.progressBarUPNP.Visible = false;
            // 
            // radioButtonAuto
            // 
            this.radioButtonAuto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButtonAuto.Location = new System.Drawing.Point(3, 3);
            this.radioButtonAuto.Name = "radioButtonAuto";
            this.radioButtonAuto.Size = new System.Drawing.Size(220, 31);
            this.radioButtonAuto.TabIndex = 1;
            this.radioButtonAuto.Text = "$Ricerca automatica UPNP";
            this.radioButtonAuto.UseVisualStyleBackColor = true;
            this.radioButtonAuto.CheckedChanged += new System.EventHandler(this.radioButtonAuto_CheckedChanged);
            // 
            // uiButtonRefreshUPNPList
            // 
            this.uiButtonRefreshUPNPList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.uiButtonRefreshUPNPList.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiButtonRefreshUPNPList.Icon = ((System.Drawing.Icon)(resources.GetObject("uiButtonRefreshUPNPList.Icon")));
            this.uiButtonRefreshUPNPList.Location = new System.Drawing.Point(526, 7);
            this.uiButtonRefreshUPNPList.Name = "uiButtonRefreshUPNPList";
            this.uiButtonRefreshUPNPList.Size = new System.Drawing.Size(30, 22);
            this.uiButtonRefreshUPNPList.TabIndex = 3;
            this.uiButtonRefreshUPNPList.Click += new System.EventHandler(this.uiButtonRefreshUPNPList_Click);
            // 
            // radioButtonManual
            // 
            this.radioButtonManual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radioButtonManual.Location = new System.Drawing.Point(3, 40);
            this.radioButtonManual.Name = "radioButtonManual";
            this.radioButtonManual.Size = new System.Drawing.Size(220, 31);
            this.radioButtonManual.TabIndex = 4;
            this.radioButtonManual.Text = "$Inserimento manuale IP";
            this.radioButtonManual.UseVisualStyleBackColor = true;
            this.radioButtonManual.CheckedChanged += new System.EventHandler(this.radioButtonManual_CheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.editBoxIp1);
            this.flowLayoutPanel1.Controls.Add(this.label6);
            this.flowLayoutPanel1.Controls.Add(this.editBoxIp2);
            this.flowLayoutPanel1.Controls.Add(this.label4);
            this.flowLayoutPanel1.Controls.Add(this.editBoxIp3);
            this.flowLayoutPanel1.Controls.Add(this.label5);
            this.flowLayoutPanel1.Controls.Add(this.editBoxIp4);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(229, 40);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(286, 31);
            this.flowLayoutPanel1.TabIndex = 39;
            // 
            // editBoxIp1
            // 
            this.editBoxIp1.Location = new System.Drawing.Point(3, 3);
            this.editBoxIp1.MaxLength = 3;
            this.editBoxIp1.Name = "editBoxIp1";
            this.editBoxIp1.Size = new System.Drawing.Size(49, 22);
            this.editBoxIp1.TabIndex = 5;
            this.editBoxIp1.TextAlignment = Janus.Windows.GridEX.TextAlignment.Center;
            this.editBoxIp1.TextChanged += new System.EventHandler(this.editBoxIp1_TextChanged);
            this.editBoxIp1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editBoxIp1_KeyPress);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(58, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(16, 23);
            this.label6.TabIndex = 32;
            this.label6.Text = ".";
            // 
            // editBoxIp2
            // 
            this.editBoxIp2.Location = new System.Drawing.Point(80, 3);
            this.editBoxIp2.MaxLength = 3;
            this.editBoxIp2.Name = "editBoxIp2";
            this.editBoxIp2.Size = new System.Drawing.Size(49, 22);
            this.editBoxIp2.TabIndex = 6;
            this.editBoxIp2.TextAlignment = Janus.Windows.GridEX.TextAlignment.Center;
            this.editBoxIp2.TextChanged += new System.EventHandler(this.editBoxIp2_TextChanged);
            this.editBoxIp2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editBoxIp2_KeyPress);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(135, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 23);
            this.label4.TabIndex = 30;
            this.label4.Text = ".";
            // 
            // editBoxIp3
            // 
            this.editBoxIp3.Location = new System.Drawing.Point(157, 3);
            this.editBoxIp3.MaxLength = 3;
            this.editBoxIp3.Name = "editBoxIp3";
            this.editBoxIp3.Size = new System.Drawing.Size(49, 22);
            this.editBoxIp3.TabIndex = 7;
            this.editBoxIp3.TextAlignment = Janus.Windows.GridEX.TextAlignment.Center;
            this.editBoxIp3.TextChanged += new System.EventHandler(this.editBoxIp3_TextChanged);
            this.editBoxIp3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editBoxIp3_KeyPress);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(212, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(16, 23);
            this.label5.TabIndex = 31;
            this.label5.Text = ".";
            // 
            // editBoxIp4
            // 
            this.editBoxIp4.Location = new System.Drawing.Point(234, 3);
            this.editBoxIp4.MaxLength = 3;
            this.editBoxIp4.Name = "editBoxIp4";
            this.editBoxIp4.Size = new System.Drawing.Size(49, 22);
            this.editBoxIp4.TabIndex = 8;
            this.editBoxIp4.TextAlignment = Janus.Windows.GridEX.TextAlignment.Center;
            this.editBoxIp4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.editBoxIp4_KeyPress);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.uiComboUPNPDevices);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(229, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(286, 31);
            this.panel3.TabIndex = 41;
            // 
            // uiComboUPNPDevices
            // 
            this.uiComboUPNPDevices.ComboStyle = Janus.Windows.EditControls.ComboStyle.DropDownList;
            this.uiComboUPNPDevices.Location = new System.Drawing.Point(3, 4);
            this.uiComboUPNPDevices.Name = "uiComboUPNPDevices";
            this.uiComboUPNPDevices.Size = new System.Drawing.Size(280, 22);
            this.uiComboUPNPDevices.TabIndex = 3;
            this.uiComboUPNPDevices.VisualStyle = Janus.Windows.UI.VisualStyle.Office2003;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.editBoxPWDOpen);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(229, 77);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(286, 31);
            this.panel4.TabIndex = 42;
            // 
            // editBoxPWDOpen
            // 
            this.editBoxPWDOpen.Location = new System.Drawing.Point(3, 4);
            this.editBoxPWDOpen.MaxLength = 50;
            this.editBoxPWDOpen.Name = "editBoxPWDOpen";
            this.editBoxPWDOpen.Size = new System.Drawing.Size(280, 22);
            this.editBoxPWDOpen.TabIndex = 10;
            this.editBoxPWDOpen.TextAlignment = Janus.Windows.GridEX.TextAlignment.Near;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.labelOpenPwd);
            this.panel5.Location = new System.Drawing.Point(3, 77);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(198, 31);
            this.panel5.TabIndex = 43;
            // 
            // labelOpenPwd
            // 
            this.labelOpenPwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOpenPwd.Font = new System.Drawing.Font("Tahoma", 9F);
            this.labelOpenPwd.Location = new System.Drawing.Point(0, 0);
            this.labelOpenPwd.Name = "labelOpenPwd";
            this.labelOpenPwd.Size = new System.Drawing.Size(198, 31);
            this.labelOpenPwd.TabIndex = 39;
            this.labelOpenPwd.Text = "$Password OPEN";
            this.labelOpenPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.labelDescrAddress);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Location = new System.Drawing.Point(15, 21);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(565, 73);
            this.panel1.TabIndex = 2;
            this.panel1.Tag = "plugInForm/panelInfo";
            // 
            // labelDescrAddress
            // 
            this.labelDescrAddress.BackColor = System.Drawing.Color.Transparent;
            this.labelDescrAddress.ForeColor = System.Drawing.Color.Black;
            this.labelDescrAddress.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelDescrAddress.Location = new System.Drawing.Point(-1, 0);
            this.labelDescrAddress.Name = "labelDescrAddress";
            this.labelDescrAddress.Padding = new System.Windows.Forms.Padding(5);
            this.labelDescrAddress.Size = new System.Drawing.Size(528, 58);
            this.labelDescrAddress.TabIndex = 1;
            this.labelDescrAddress.Text = "$Inserire l\'indirizzo IP dell\'articolo e la password OPEN";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Image = ((System.Drawing.Image)(resources.GetObject("label3.Image")));
            this.label3.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.label3.Location = new System.Drawing.Point(524, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 58);
            this.label3.TabIndex = 3;
            // 
            // StepEthernet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupAddress);
            this.Name = "StepEthernet";
            this.Size = new System.Drawing.Size(594, 297);
            this.VisibleChanged += new System.EventHandler(this.StepEthernet_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.groupAddress)).EndInit();
            this.groupAddress.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
