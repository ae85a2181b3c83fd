/*
 * Dialog that shows registration fields and on/off switches filled from a Config_Data object, and
 * exposes the edited values through read-only properties that read the controls directly. The
 * caller builds it with the current data, shows it, and after a true dialog result reads the
 * properties back; nothing is written into the passed Config_Data here.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasySync
{
    /// <summary>
    /// Interaction logic for Konfiguration.xaml
    /// </summary>
    public partial class Konfiguration : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Each getter reads its control at call time, so the values reflect the last edit even
        /// after Cancel; the caller decides whether to use them.
        /// </summary>
        public string RegName
        {  get { return tb_RegName.Text; } }
        public string RegNr1
        { get { return tb_RegNr1.Text; } }
        public string RegNr2
        { get { return tb_RegNr2.Text; } }
        public string RegNr3
        { get { return tb_RegNr3.Text; } }
        public string RegNr4
        { get { return tb_RegNr4.Text; } }
        
        public bool Autostart
        { get { return this.Option_Autostart.IsOn; } }
        public bool Info
        { get { return this.Option_Info.IsOn; } }
        public bool SyncStart
        { get { return this.Option_SyncStart.IsOn; } }
        public bool SyncTimer
        { get { return true; } }
        public bool Notification
        { get { return this.Option_Notification.IsOn; } }
        public int SyncTimer_Delay
        {  get { return 1; } }

        #region Konstruktor

        public Konfiguration(Config_Data Konfigurationsdaten)
        {
            InitializeComponent();
            // Steuerelemente füllen
            tb_RegName.Text = Konfigurationsdaten.RegName;
            tb_RegNr1.Text = Konfigurationsdaten.RegNR1;
            tb_RegNr2.Text = Konfigurationsdaten.RegNR2;
            tb_RegNr3.Text = Konfigurationsdaten.RegNR3;
            tb_RegNr4.Text = Konfigurationsdaten.RegNR4;

            Option_Autostart.IsOn = Konfigurationsdaten.Autostart;
            Option_Info.IsOn = Konfigurationsdaten.Info;
            Option_SyncStart.IsOn = Konfigurationsdaten.Sync_Start;
            Option_Notification.IsOn = Konfigurationsdaten.Notification;


        }
        #endregion

        #region Steuerelemente-Events

        private void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }


        #endregion

        #region Hilfsmethoden

        #endregion

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the cursor in the name field when the window opens.
            tb_RegName.Focus();
        }
    }
}
