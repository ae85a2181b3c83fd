/*
 * Keeps a list of folder synchronisation jobs and runs them on a background task, copying missing
 * or newer files from each source tree to its target, optionally copying back the other way or
 * deleting target files that have no source counterpart. Jobs and settings are loaded from XML
 * files in a folder under the user's local application data at startup, and saved again whenever a
 * dialog changes them. Two DispatcherTimers start automatic runs: a one-shot timer shortly after
 * startup, and a per-minute timer that counts down each job's remaining minutes. The AKTIV flag
 * lets only one run proceed at a time, and PAUSE_DIALOG blocks runs while an edit dialog is open;
 * both flags are read and written on the UI thread. Registration fields are stored encrypted, and
 * a timestamped in-memory log is shown on demand and written to a text file when the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using EasySync.Properties;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NetworkConnection;
using Notification.Wpf;
using SystemColors = System.Windows.SystemColors;

namespace EasySync
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Fixed number that forms the third group of the expected registration string built in the
        /// constructor and in Tile_Click.
        /// </summary>
        private readonly int PrgID = 3291;

        /// <summary>
        /// In-memory log lines. Log keeps at most 500 of them by dropping the oldest. The Info
        /// dialog shows them, and Hauptfenster_Closed writes them to the log file.
        /// </summary>
        private readonly List<string> logdatei = new List<string>();
        /// <summary>
        /// Tray icon. It is made visible only while the window is minimised, and then only if the
        /// Info setting is on, and it is hidden again in Hauptfenster_Closed.
        /// </summary>
        private readonly System.Windows.Forms.NotifyIcon nIcon = new System.Windows.Forms.NotifyIcon();

        /// <summary>
        /// True while a sync run is in progress. Both Einen_Synchronisieren and
        /// Alle_Synchronisieren return at once when it is set, so two runs never overlap.
        /// </summary>
        private bool AKTIV;
        /// <summary>
        /// True while a settings or job dialog is open. Both sync entry points return without doing
        /// anything while it is set, so timer ticks during editing are skipped rather than queued.
        /// </summary>
        private bool PAUSE_DIALOG;
        /// <summary>
        /// Becomes false only after the registration check matches. Tile_Click reads it to decide
        /// whether the registration text boxes are locked.
        /// </summary>
        private bool SHARE = true;
        /// <summary>
        /// Readonly, but the constructor may still clear it; it is false for every UI culture whose
        /// two-letter language name is not German.
        /// </summary>
        private readonly bool LANG_DE = true;
        /// <summary>
        /// Files copied in the current job. It is reset per job and increased by SyncDir on the
        /// background task, and it ends up in the job's final status text.
        /// </summary>
        private int kopiert;
        /// <summary>
        /// Counters kept encrypted in the configuration file. Each job that Alle_Synchronisieren
        /// actually executes adds one to ca and takes one from cb. cb starts at 50 until a
        /// configuration file supplies a value.
        /// </summary>
        private int ca;
        private int cb = 50;
        /// <summary>
        /// Age in days of the older of the configuration and task files, judged by their creation
        /// times. Sync runs refuse to copy once it is above 20.
        /// </summary>
        private double dov;
        private string MyLocalAppData;
        private string Konfigurationsdatei;
        private string Logdatei;
        private string Aufgabendatei;
        private DispatcherTimer dispatcherTimer;
        private DispatcherTimer dispatcherTimerStart;
        private Config_Data Konfigurationsdaten;

        /// <summary>
        /// Bound to the job list view. LadeAufgaben gives each item its position in this collection
        /// as its ID.
        /// </summary>
        public ObservableCollection<Aufgabe> AufgabenCollection { get; set; }

        private System.Windows.Forms.ContextMenu contextMenu1;

        private System.Windows.Forms.MenuItem menuItem1;

        private System.Windows.Forms.MenuItem menuItem2;

        public MainWindow()
        {
            // At this point the paths are not set yet, so the entry goes only to the in-memory
            // list and the console.
            Log("Startup");


            // The app only ends by explicit shutdown, so minimising to the tray does not end the
            // process; Hauptfenster_Closed ends it when the main window closes.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // All three data files live in this folder: configuration, tasks and log.
            MyLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Vendor Tools\EasySync";
            Konfigurationsdatei = MyLocalAppData + @"\config.xml";
            Aufgabendatei = MyLocalAppData + @"\aufgaben.xml";
            Logdatei = MyLocalAppData + @"\log.txt";
            // Registered before any file access, so an unhandled failure later in construction is
            // still written to Exception.txt.
            AppDomain.CurrentDomain.UnhandledException += GlobalExceptionHandler;

            // If creating the folder fails, this is only logged. The later loads and saves then
            // fail on their own and log through their catch blocks.
            if (!Directory.Exists(MyLocalAppData))
            {
                try
                {
                    Directory.CreateDirectory(MyLocalAppData);
                }
                catch (Exception ex)
                {
                    Log("Error CreateDirectory LocalApplicationData: " + ex.Message);
                    Log(MyLocalAppData);
                }
            }
            
            // Both objects must exist before LadeAufgaben and LadeKonfiguration run, because those
            // methods fill them in place rather than replacing them.
            AufgabenCollection = new ObservableCollection<Aufgabe>();
            Konfigurationsdaten = new Config_Data();
            InitializeComponent();
            DataContext = this;
            // Any culture other than German switches every status text, dialog and most log
            // messages to English.
            if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName != "de") LANG_DE = false;
            Hauptfenster.Title += ".d";

            // Tasks are loaded before the configuration. LadeKonfiguration then computes dov from
            // the creation times of both files.
            LadeAufgaben();
            LadeKonfiguration();

            // The welcome text appears whenever the list is empty, which also covers a missing or
            // unreadable task file.
            if (AufgabenCollection.Count < 1)
            {
                if (LANG_DE)
                {
                    Log("Wir freuen uns, dass Sie Easy Sync nutzen. Sie haben bisher keine Synchronisation eingerichtet.", true);
                    Log("Konfigurieren Sie unter 'Neue Synchronisierung' eine neue Synchronisierungsaufgabe.", true);
                }
                else
                {
                    Log("We are glad that you are using Easy Sync. You have not set up a backup yet.", true);
                    Log("Configure a file synchronization under 'New synchronization", true);
                }
                
            }
            // WinForms context menu for the tray icon. The Index values put "Open" (menuItem2,
            // index 0) above "Close" (menuItem1, index 1).
            contextMenu1 = new System.Windows.Forms.ContextMenu();
            menuItem1 = new System.Windows.Forms.MenuItem();
            menuItem2 = new System.Windows.Forms.MenuItem();
            // Initialize contextMenu1
            contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { menuItem1 });
            contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { menuItem2 });
            // Initialize menuItem1
            menuItem1.Index = 1;
            menuItem1.Text = LANG_DE ? "B&eenden" : "Close";
            menuItem1.Click += menuItem1_Click;
            // Initialize menuItem2
            menuItem2.Index = 0;
            menuItem2.Text = LANG_DE ? "Öffnen" : "Open";
            menuItem2.Click += menuItem2_Click;

            // Initialize NotifyIcon
            nIcon.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.gears.Handle);
            // Hover text of the tray icon.
            nIcon.Text = "EasySync";
            nIcon.Visible = false;
            // A left click on the tray icon restores the window. The right-click menu set below
            // offers the same action plus closing.
            nIcon.Click += NotifyIcon1_Click;
            // The ContextMenu property sets the menu that will
            // appear when the systray icon is right clicked.
            nIcon.ContextMenu = contextMenu1;
            // The check runs only when the name and all four number fields are non-empty. If any
            // field is missing, the else branch wipes all five and leaves the program
            // unregistered.
            if ((Konfigurationsdaten.RegName != null && Konfigurationsdaten.RegName != "") && (Konfigurationsdaten.RegNR1 != null && Konfigurationsdaten.RegNR1 != "") && (Konfigurationsdaten.RegNR2 != null && Konfigurationsdaten.RegNR2 != "") && (Konfigurationsdaten.RegNR3 != null && Konfigurationsdaten.RegNR3 != "") && (Konfigurationsdaten.RegNR4 != null && Konfigurationsdaten.RegNR4 != ""))
            {
                // rn1 and rn2 are seeded from the third and fourth numbers, and rn4 is the fourth
                // number itself. If either number fails Convert.ToInt32, the catch leaves whatever
                // was assigned before the failure (0 at most points), and the name loop still
                // runs.
                var rn1 = 0;
                var rn2 = 0;
                var rn4 = 0;
                try
                {
                    rn1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                    rn2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                    rn4 = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                }
                catch
                {
                    // ignored
                }

                // Each character of the name adds to both sums using its UTF-16 code value, with
                // integer division. rn4 is added again for every character, so long names grow the
                // sums quickly.
                for (var i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                {
                    var c = Konfigurationsdaten.RegName[i];
                    rn1 = rn1 + 4 + ((c * 10) / 3) + (rn4 * 2);
                    rn2 = rn2 + 5 + ((c * 5) / 2) + (rn4 * 3);
                }

                while (rn1 > 9999) rn1 = rn1 - 10000;
                while (rn2 > 9999) rn2 = rn2 - 10000;
                while (rn1 < 1000) rn1 = rn1 + 1000;
                while (rn2 < 1000) rn2 = rn2 + 1000;

                // The loops before this line wrap each sum into 1000..9999: for example 23456
                // becomes 13456 and then 3456, and 250 becomes 1250. The expected string is
                // rn1-rn2-PrgID-rn4, so the entered third group must be the program number and the
                // fourth must be rn4 in plain decimal form; "0042" does not match "42".
                var rnf = rn1 + "-" + rn2 + "-" + PrgID + "-" + rn4;
                var rnfe = (Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4);
                // On a match the program counts as registered. On a mismatch all five fields are
                // wiped, and the next SaveKonfig writes them back as empty values.
                if (rnf == rnfe)
                {
                    SHARE = false;
                }
                else
                {
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                    // Only a short marker goes to the in-memory log; the user sees no message at
                    // startup.
                    Log("Reg E");
                }
            }
            else
            {
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                SHARE = true;
            }

            // Dispatchertimer definieren
            dispatcherTimer = new DispatcherTimer();
            // The periodic timer drives the per-job minute countdown in Alle_Synchronisieren.
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // The interval is fixed at 60 seconds, because each job's Timer and Timer2 values
            // count ticks of this timer, i.e. minutes.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 60);
            if (Konfigurationsdaten.Sync_Timer)
            {
                Log("Sync timer start");
                dispatcherTimer.Start();
            }

            // Dispatchertimer definieren
            dispatcherTimerStart = new DispatcherTimer();
            // One-shot startup run. Its tick handler stops the timer, so it fires once 20 seconds
            // after startup unless a run is already active then.
            dispatcherTimerStart.Tick += dispatcherTimerStart_Tick;
            dispatcherTimerStart.Interval = new TimeSpan(0, 0, 20);
            // The startup timer is only started when the configuration asks for a sync at program
            // start.
            if (Konfigurationsdaten.Sync_Start)
            {
                Log("Sync timer startup");
                dispatcherTimerStart.Start();
            }

            // Sets the tray and taskbar state once for the initial window state. Afterwards,
            // MetroWindow_Loaded and Hauptfenster_StateChanged do this only when the Info setting
            // is on.
            switch (WindowState)
            {
                case WindowState.Normal:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                case WindowState.Minimized:
                    nIcon.Visible = true;
                    ShowInTaskbar = false;
                    break;
                case WindowState.Maximized:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                default:
                    break;
            }


            Activate();

            SHARE = true;
            // Autostart is mirrored into the current user's Run key on every start. The value
            // holds the assembly location plus the argument "autostart". When autostart is off,
            // the value is deleted; deleting a value that does not exist throws and is swallowed
            // here.
            if (Konfigurationsdaten.Autostart == true)
            {
                try
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rk.SetValue(curAssembly.GetName().Name, curAssembly.Location + " autostart");
                    }
                }
                catch
                {
                    // ignored
                }
            }
            else
            {
                try
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rk.DeleteValue(curAssembly.GetName().Name);
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Error handling for programm 
        /// </summary>
        private void GlobalExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is cast directly to Exception, and the message is also put on the
            // LogBox through Log with its important flag set.
            var exp = (Exception)args.ExceptionObject;
            Log(exp.Message, true);
            Console.WriteLine("GlobalException : " + exp.Message);
            // Overwrites Exception.txt with the full exception text each time, so only the latest
            // unhandled exception is kept.
            File.WriteAllText(MyLocalAppData + @"\Exception.txt", exp.ToString());

            // Only for a terminating exception is the full text copied to the clipboard and a
            // German message box shown, whatever the UI language.
            if (args.IsTerminating)
            {
                System.Windows.Clipboard.SetText(exp.ToString());
                // ReSharper disable once LocalizableElement
                // Antwort ist auf Deutsch unabhängig von der Systemsprache.
                System.Windows.MessageBox.Show(@"Das Programm muss nach einem Fehler leider beendet werden. Bitte wenden Sie sich mit folgender Fehlermeldung gerne an info@vendor.example: 

Eine erweiterte Fehlermeldung wurde bereits in die Zwischenablage kopiert und kann über 'Einfügen' in Ihrem E-Mail-Programm eingefügt werden.

" + exp.Message, "Fehler :-(");
            }
        }

        /// <summary>
        /// Log writing
        /// </summary>
        private void Log(string text, bool wichtig = false)
        {
            // Day-first timestamp. The same string goes to the list, the console and, when marked
            // important, the visible LogBox.
            text = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + text;

            logdatei.Add(text);
            // Keeps the in-memory log bounded: the 501st entry pushes the oldest out.
            if (logdatei.Count > 500)
            {
                logdatei.RemoveAt(0);
            }

            Console.WriteLine(text);

            if (wichtig)
            {
                // Dispatcher.Invoke lets the sync code on the background task write to the LogBox.
                // The calling thread waits until the UI thread has appended the line.
                Dispatcher.Invoke(() =>
                {
                    // The visible box is not trimmed line by line; once it exceeds 300 lines it is
                    // emptied completely before the new line is added.
                    if (LogBox.LineCount > 300)
                    {
                        LogBox.Clear();
                    }
                    LogBox.Text += text + "\n";
                    LogBox.ScrollToEnd();
                });
            }
        }


        /// <summary>
        ///     close the application.
        /// </summary>
        private void menuItem1_Click(object Sender, EventArgs e)
        {
            // Close the form, which closes the application.
            Close();
        }

        /// <summary>
        /// Tray menu "Open". Setting Normal raises StateChanged, which swaps the tray icon back for
        /// the taskbar button when Info is on.
        /// </summary>
        private void menuItem2_Click(object Sender, EventArgs e)
        {
            WindowState = WindowState.Normal;
        }


        private void NotifyIcon1_Click(object sender, EventArgs e)
        {
            // A left click on the tray icon restores the window in the same way as the "Open" menu
            // item.
            WindowState = WindowState.Normal;
        }


        /// <summary>
        /// Starttimer abgelaufen: Alle Syncronisierungen durchführen.
        /// </summary>
        private void dispatcherTimerStart_Tick(object sender, EventArgs e)
        {
            // If a run is still active, the startup timer keeps running and tries again 20 seconds
            // later instead of being lost.
            if (AKTIV)
                return;

            // Stopped before the run starts, which makes this a single startup run.
            dispatcherTimerStart.Stop();
            // Asks WPF to re-evaluate the CanExecute state of its commands, since timer ticks do
            // not trigger that on their own.
            CommandManager.InvalidateRequerySuggested();
            // true zeroes every job's countdown, so every job runs now, whether or not its timer
            // is active.
            Alle_Synchronisieren(true);
        }


        /// <summary>
        /// Timer abgelaufen: Alle Syncronisierungen durchführen.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // A tick that lands during a run is dropped entirely, so the job countdowns do not
            // advance for that minute.
            if (AKTIV)
                return;

            CommandManager.InvalidateRequerySuggested();
            // false keeps each job's countdown, so only jobs whose countdown has reached zero run.
            Alle_Synchronisieren(false);
        }



        #region Config

        /// <summary>
        /// Lade Aufgaben
        /// </summary>
        private void LadeAufgaben()
        {
            Log("Loading tasks");

            try
            {
                // The whole list is deserialised in one go. A missing or malformed file throws and
                // is caught below, and the collection stays as it was.
                XmlSerializer reader = new XmlSerializer(typeof(ObservableCollection<Aufgabe>));
                using (StreamReader sr = new StreamReader(Aufgabendatei))
                {
                    var outCollection = reader.Deserialize(sr) as ObservableCollection<Aufgabe>;
                    // Runtime fields are reset on load: progress 0, status "Pause", the countdown
                    // set to the full Timer, and the ID set to the item's position. Null User and
                    // Pass become "", because later code compares them with "" and decrypts Pass.
                    foreach (var item in outCollection)
                    {
                        item.Fortschritt = 0;
                        item.Status = "Pause";
                        item.ID = AufgabenCollection.Count;
                        if (item.User == null) item.User = "";
                        if (item.Pass == null) item.Pass = "";
                        item.Timer2 = item.Timer;
                        AufgabenCollection.Add(item);
                    }

                    sr.Close();
                }
            }
            catch (System.Exception ex)
            {
                // On a first start the task file does not exist yet, so this path is normal and
                // simply leaves the list empty.
                Log("Error loading tasks: " + ex.Message);
            }
        }

        /// <summary>
        /// Lade Konfiguration
        /// </summary>
        private void LadeKonfiguration()
        {
            Log("Loading configuration");

            try
            {
                XmlSerializer reader = new XmlSerializer(typeof(Config_Data));
                using (StreamReader sr = new StreamReader(Konfigurationsdatei))
                {
                    // Registration fields are copied back only when stored non-empty, decrypted
                    // with the same passphrase SaveKonfig uses. Empty ones leave the current
                    // in-memory value untouched.
                    var outCollection = reader.Deserialize(sr) as Config_Data;

                    if (!string.IsNullOrEmpty(outCollection.RegName))
                        Konfigurationsdaten.RegName = Encryption.DecryptString(outCollection.RegName, "FolderSync");

                    if (!string.IsNullOrEmpty(outCollection.RegNR1))
                        Konfigurationsdaten.RegNR1 = Encryption.DecryptString(outCollection.RegNR1, "FolderSync");

                    if (!string.IsNullOrEmpty(outCollection.RegNR2))
                        Konfigurationsdaten.RegNR2 = Encryption.DecryptString(outCollection.RegNR2, "FolderSync");

                    if (!string.IsNullOrEmpty(outCollection.RegNR3))
                        Konfigurationsdaten.RegNR3 = Encryption.DecryptString(outCollection.RegNR3, "FolderSync");

                    if (!string.IsNullOrEmpty(outCollection.RegNR4))
                        Konfigurationsdaten.RegNR4 = Encryption.DecryptString(outCollection.RegNR4, "FolderSync");


                    // CA and CB are always decrypted and parsed. A failure here jumps to the
                    // catch, which resets the flags to defaults but leaves the ca and cb fields
                    // unchanged.
                    Konfigurationsdaten.CA = Encryption.DecryptString(outCollection.CA, "FolderSync");
                    Konfigurationsdaten.CB = Encryption.DecryptString(outCollection.CB, "FolderSync");
                    ca = Convert.ToInt32(Konfigurationsdaten.CA);
                    cb = Convert.ToInt32(Konfigurationsdaten.CB);
                    Konfigurationsdaten.Autostart = outCollection.Autostart;
                    Konfigurationsdaten.Info = outCollection.Info;
                    Konfigurationsdaten.Sync_Start = outCollection.Sync_Start;
                    Konfigurationsdaten.Sync_Timer = outCollection.Sync_Timer;
                    Konfigurationsdaten.Warnung = outCollection.Warnung;
                    Konfigurationsdaten.Sync_Timer_Delay = outCollection.Sync_Timer_Delay;
                    Konfigurationsdaten.Notification = outCollection.Notification;
                    sr.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Defaults used when the file is missing or unreadable: periodic timer on, delay
                // 5, notifications on, startup sync and autostart off, and the first-use warning
                // not yet shown.
                Log("Error loading configuration: " + ex.Message);
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                Konfigurationsdaten.Autostart = false;
                Konfigurationsdaten.Info = false;
                Konfigurationsdaten.Sync_Start = false;
                Konfigurationsdaten.Sync_Timer = true;
                Konfigurationsdaten.Sync_Timer_Delay = 5;
                Konfigurationsdaten.Warnung = false;
                Konfigurationsdaten.Notification = true;

            }

            // dov is computed even after a failed load, from file creation times only. If neither
            // file exists, dov keeps its earlier value (0 at first start).
            if (File.Exists(Konfigurationsdatei))
            {
                DateTime n;
                n = default;
                n = DateTime.Now;
                // Age = now minus creation time, in ticks. For example, a configuration file
                // created 25 days ago and a task file created 3 days ago give dov = 25.
                TimeSpan ts = new TimeSpan(n.Ticks - File.GetCreationTime(Konfigurationsdatei).Ticks);
                dov = ts.TotalDays;
            }

            if (File.Exists(Aufgabendatei))
            {
                DateTime n;
                n = default;
                n = DateTime.Now;
                TimeSpan ts = new TimeSpan(n.Ticks - File.GetCreationTime(Aufgabendatei).Ticks);
                // dov ends up as the larger of the two ages, so the older file decides.
                if (dov < ts.TotalDays) dov = ts.TotalDays;
            }
        }

        /// <summary>
        /// Speichere Konfiguration
        /// </summary>
        private void SaveKonfig()
        {
            Log("Save configuration");

            // Encrypts the registration fields in place, so afterwards Konfigurationsdaten holds
            // ciphertext. Every caller therefore calls LadeKonfiguration next to get plaintext
            // back. Empty fields stay empty and are written as such.
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName))
                Konfigurationsdaten.RegName = Encryption.EncryptString(Konfigurationsdaten.RegName, "FolderSync");
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR1))
                Konfigurationsdaten.RegNR1 = Encryption.EncryptString(Konfigurationsdaten.RegNR1, "FolderSync");
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR2))
                Konfigurationsdaten.RegNR2 = Encryption.EncryptString(Konfigurationsdaten.RegNR2, "FolderSync");
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR3))
                Konfigurationsdaten.RegNR3 = Encryption.EncryptString(Konfigurationsdaten.RegNR3, "FolderSync");
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
                Konfigurationsdaten.RegNR4 = Encryption.EncryptString(Konfigurationsdaten.RegNR4, "FolderSync");

            // The counters are always re-encrypted from the integer fields ca and cb, not from the
            // CA and CB strings.
            Konfigurationsdaten.CA = Encryption.EncryptString(ca.ToString(), "FolderSync");
            Konfigurationsdaten.CB = Encryption.EncryptString(cb.ToString(), "FolderSync");

            try
            {
                // StreamWriter with a path overwrites the whole file; the serialiser writes the
                // complete Config_Data object.
                using (StreamWriter sw = new StreamWriter(Konfigurationsdatei))
                {
                    XmlSerializer writer = new XmlSerializer(typeof(Config_Data));
                    writer.Serialize(sw, Konfigurationsdaten);
                    sw.Close();
                }
            }
            catch (System.Exception ex)
            {
                Log("Error save configuration: " + ex.Message);
            }
        }

        /// <summary>
        /// Speichere Aufgaben
        /// </summary>
        private void SaveJob()
        {
            // Writes straight to the in-memory list, without a timestamp, console output or LogBox
            // display.
            logdatei.Add("Save tasks");
            try
            {
                using (StreamWriter sw = new StreamWriter(Aufgabendatei))
                {
                    XmlSerializer writer = new XmlSerializer(typeof(ObservableCollection<Aufgabe>));
                    // Each job is written as it stands in the collection, including the password
                    // in its encrypted form.
                    writer.Serialize(sw, AufgabenCollection);
                    sw.Close();
                }
            }
            catch (System.Exception ex)
            {
                logdatei.Add("Error save tasks: " + ex.Message);
            }
        }

        #endregion



    #region Sync

    //Verzeichnis löschen
    private void DeleteinTarget(DirectoryInfo Zielordner, DirectoryInfo Ausgangsordner, Aufgabe job)
    {
        // Prüfe, ob zu loeschende Datei existiert im Quellverzeichnis; wenn nicht: löschen!
        if (job.Option_Unterordner)
        {
            // With subfolders enabled, it first recurses into every target subfolder and pairs it
            // with the same-named path under the source, which may not exist. That makes the
            // deletion depth-first.
            foreach (DirectoryInfo diTargetSubDir in Zielordner.GetDirectories())
            {
                DeleteinTarget(diTargetSubDir, new DirectoryInfo(Ausgangsordner.FullName + @"\" + diTargetSubDir.Name), job);
            }
        }

        // Only the presence of a file with the same name in the source folder decides. Include,
        // exclude, hidden, system and age filters play no part. File.Exists is false when the
        // source folder itself is gone, so every file in such a target folder is deleted.
        foreach (FileInfo fi in Zielordner.GetFiles())
        {
            if (!(File.Exists(Ausgangsordner.FullName + @"\" + fi.Name)))
            {
                try
                {
                    // The status shows the name of the file being deleted. One failed delete is
                    // logged and does not stop the others.
                    job.Status = LANG_DE ? "Lösche " + Path.GetFileName(fi.FullName) : "Delete " + Path.GetFileName(fi.FullName);
                    File.Delete(fi.FullName);
                }
                catch (System.Exception ex)
                {
                    Log((LANG_DE ? "Die Datei " + fi.FullName + " konnte nicht gelöscht werden: " : "The file " + fi.FullName + " could not be deleted: ") + ex.Message, true);
                }
            }
        }

        // The target folder itself is removed only when its source counterpart no longer exists.
        // DirectoryInfo.Delete() without the recursive flag fails on a non-empty folder, and that
        // failure is logged.
        if (Ausgangsordner.Exists)
            return;

        try
        {
            Zielordner.Delete();
        }
        catch (System.Exception ex)
        {
            Log((LANG_DE ? "Der Ordner " + Zielordner.FullName + " konnte nicht gelöscht werden: " : "The folder " + Zielordner.FullName + " could not be deleted: ") + ex.Message, true);
        }
    }


    //Verzeichnis Synchronisieren
    private void SyncDir(DirectoryInfo diSrc, DirectoryInfo diDest, Aufgabe job)
    {
        DirectoryInfo[] diSourceSubDirs;

        // A missing or inaccessible source is reported in the visible log, and nothing is created
        // or copied for this subtree.
        if (!diSrc.Exists)
        {
            if(LANG_DE)
                Log("Der Quellordner " + diSrc.FullName + " existiert nicht oder kein Zugriff (Zugangsdaten angegeben?)", true);
            else
                Log("The source folder " + diSrc.FullName + " does not exist or no access(access data specified ?)", true);
            return;
        }

        try
        {
            // The subfolder list is read first and doubles as an access check. On failure this
            // subtree is abandoned before the target is touched.
            diSourceSubDirs = diSrc.GetDirectories();
        }
        catch (System.Exception ex)
        {
            Log((LANG_DE ? "Kein Zugriff auf den Quellordner: " : "No access to the source folder: ") + diSrc.FullName + " -> "+ ex.Message, true);
            return;
        }
        try
        {
            // CreateDirectory does nothing for an existing folder and creates any missing parent
            // folders, so the target tree is built as the recursion goes.
            Directory.CreateDirectory(diDest.FullName);
        }
        catch (System.Exception ex)
        {
            Log((LANG_DE ? "Fehler: Der Zielordner " + diDest.FullName + " konnte nicht erstellt werden." : "Error: The destination folder " + diDest.FullName + " could not be created.") + ex.Message, true);
            return;
        }

        // The status string is shared by the whole job, so it is overwritten as each folder, copy
        // or delete proceeds.
        job.Status = LANG_DE ? "Ordner wird auf Änderungen untersucht." : "Checking folder for changes";

        // Subfolders are handled before the files of this level, depth-first. Without the
        // subfolder option only the top level is copied.
        if (job.Option_Unterordner)
        {
            foreach (DirectoryInfo diSourceSubDir in diSourceSubDirs)
            {
                SyncDir(diSourceSubDir, new DirectoryInfo(diDest.FullName + @"\" + diSourceSubDir.Name), job);
            }
        }

        //Dateien kopieren
        foreach (FileInfo fi in diSrc.GetFiles())
        {
            // The target path is the destination folder plus the same file name. The checks below
            // skip a file if it is hidden or system and the job does not allow that kind, if it is
            // too recent, if it does not match the include list, or if it matches the exclude
            // list.
            var fiTarget = new FileInfo(diDest.FullName + @"\" + fi.Name);

            // Keine versteckten Dateien
            if ((fi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden & !job.Option_Versteckt)
            {
                continue;
            }
            // System files are skipped unless the job's system option is set, in the same way as
            // hidden files above.
            if ((fi.Attributes & FileAttributes.System) == FileAttributes.System & !job.Option_System)
            {
                continue;
            }
            // Tage_Include copies only files whose last write is at least that many days old. For
            // example, with 7, a file written 2 days ago is skipped (2 < 7) and one written 10
            // days ago is copied. 0 disables the check.
            if (job.Tage_Include > 0  )
            {
                TimeSpan ts = DateTime.Now - fi.LastWriteTime;
                if (ts.TotalDays < job.Tage_Include)
                {
                    continue;
                }
            }

            // The include list matches case-insensitive substrings anywhere in the file name; one
            // match is enough. "pdf" keeps "Report.PDF" but also "pdfnotes.txt". An empty list
            // lets every file through.
            if (job.Liste_Include.Count > 0)
            {
               string dateiname = fi.Name.ToLower();
                bool gefunden = false;
                foreach (var suchbegriff in job.Liste_Include)
                {
                   if(dateiname.Contains(suchbegriff.ToLower()))
                   {
                        gefunden = true;
                   }
                   
                }
                if(!gefunden)
                {
                    continue;
                }
            }

            // The exclude list runs after the include list and uses the same substring test, so a
            // name that matches both lists is skipped.
            if (job.Liste_Exclude.Count > 0)
            {
                string dateiname = fi.Name.ToLower();
                bool gefunden = false;
                foreach (var suchbegriff in job.Liste_Exclude)
                {
                    if (dateiname.Contains(suchbegriff.ToLower()))
                    {
                        gefunden = true;
                    }

                }
                if (gefunden)
                {
                    continue;
                }
            }

            // A file is copied only when the target is missing or strictly older. FileCopy sets
            // the target's write time to the source's, so an unchanged file has equal times on the
            // next run and is skipped. In two-way mode, the same rule copies the newer side over
            // the older one.
            if (fiTarget.Exists)
            {
                if (fiTarget.LastWriteTime >= fi.LastWriteTime)
                {
                    continue;
                }
                else
                {
                    FileCopy(fi, fiTarget, job);
                    // The counter goes up for every FileCopy call, including calls where the copy
                    // failed and was logged inside FileCopy.
                    kopiert++;
                }
            }
            else if (!fiTarget.Exists)
            {
                FileCopy(fi, fiTarget, job);
                kopiert++;

            }
        }

    }


    /// <summary>
    ///     Copy one file.
    /// </summary>
    private void FileCopy(FileInfo source, FileInfo target, Aufgabe job)
    {
        // The status shows the file name and the target folder before any check, so a failed copy
        // leaves this text visible until the next status change.
        job.Status = LANG_DE ? "Kopiere " + Path.GetFileName(source.FullName) + " -> " + Path.GetDirectoryName(target.FullName) : "Copy " + Path.GetFileName(source.FullName) + " -> " + Path.GetDirectoryName(target.FullName);
        // A missing source is logged as an error, and the method returns without creating the
        // target file.
        if (!source.Exists)
        {
            Log(LANG_DE ? "Fehler: Die Datei " + source.FullName + " wurde nicht gefunden." : "Error: The file " + source.FullName + " was not found.", true);
            return;
        }

        // The copy buffer holds 524288 bytes. A larger file is read and written in chunks of this
        // size.
        const int bufferSize = 524288; // 1024 * 512 = 512 KB
        FileStream read = null;
        FileStream write = null;
        try
        {
            // Without the in-use option the source is opened with FileShare.None, which fails
            // whenever another handle to the file is open. With the option, FileShare.Read lets
            // the open succeed alongside other handles that only read.
            if (job.Option_InUse == false)
            {
                read = new FileStream(source.FullName
               , FileMode.Open, FileAccess.Read, FileShare.None);
            }
            else
            {
                read = new FileStream(source.FullName
              , FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            // FileMode.Create truncates an existing target, so an older target is replaced in full
            // rather than patched.
            write = new FileStream(target.FullName
            , FileMode.Create, FileAccess.Write);
            long total = 0;
            long length = read.Length;
            byte[] buffer = new byte[bufferSize];
            int bytesRead;
            while ((bytesRead = read.Read(buffer, 0, bufferSize)) > 0)
            {
                write.Write(buffer, 0, bytesRead);
                total += bytesRead;
                // Progress is bytes so far × 100 / length, in 64-bit integers. For example, a
                // 2,000,000-byte file gives 26 after the first 524288-byte chunk. A zero-length
                // file never enters the loop, so there is no division by zero. Only values
                // strictly between 0 and 100 are shown.
                var percent = Convert.ToInt32((total * 100) / length);
                if (percent > 0 & percent < 100)
                {
                    job.Fortschritt = percent;
                }
            }
            // Both streams are closed before the timestamp and attributes are copied below.
            read.Close();
            write.Close();

            // Copying the write time is what lets SyncDir skip this file on the next run. Copying
            // the attributes carries hidden, system and read-only flags over to the target.
            target.LastWriteTime = source.LastWriteTime;
            target.Attributes = source.Attributes;
        }
        catch (System.Exception ex)
        {
            // A failed copy is logged visibly and returns normally, so SyncDir continues with the
            // next file.
            Log((LANG_DE ? "Fehler beim Kopieren: " : "Error while copying: ") + ex.Message, true);
        }
        finally
        {
            // A failed copy must not leave the source or the target open and locked.
            read?.Close();
            write?.Close();
        }
    }

    /// <summary>
    /// Sync asynchron ausführen.
    /// </summary>
    private async void Einen_Synchronisieren(Aufgabe job)
    {
        // Returns silently while a dialog is open or another run is active; the caller gets no
        // feedback.
        if (PAUSE_DIALOG)
            return;
        
        if (AKTIV)
            return;
        
        // Set on the UI thread before the first await, so a second click that arrives during the
        // run already sees it.
        AKTIV = true;
        kopiert = 0;

        // The top bar and the job list are disabled for the whole run. They are enabled again
        // after the await.
        TopBar.IsEnabled = false;
        Aufgabenlistview.IsEnabled = false;

        // The file work runs on a thread-pool thread. Log marshals its visible output to the UI
        // thread with Dispatcher.Invoke.
        await Task.Run(() =>
        {
            Log("Sync task run: ");

            DirectoryInfo diSource;
            // A local path gets the \\?\ extended-length prefix, which lifts the usual path length
            // limit; "C:\Data" becomes "\\?\C:\Data". A path that already starts with a backslash,
            // such as a UNC path, is used as it is.
            if (!job.Ausgangsordner.StartsWith(@"\"))
            {
                diSource = new DirectoryInfo(@"\\?\" + job.Ausgangsordner);
            }
            else
            {
                diSource = new DirectoryInfo(job.Ausgangsordner);
            }

            DirectoryInfo diTarget;
            if (!job.Zielordner.StartsWith(@"\"))
            {
                diTarget = new DirectoryInfo(@"\\?\" + job.Zielordner);
            }
            else
            {
                diTarget = new DirectoryInfo(job.Zielordner);
            }
            job.Fortschritt = 0;
            Log((LANG_DE ? "Synchronisation gestartet: " : "Synchronization started: ") + job.Name + " : " + job.Ausgangsordner + " -> " + job.Zielordner, true);

            // After the trial period the job only gets a status message. return leaves the lambda,
            // so the notification and the UI reset after the await still run.
            if (dov > 20)
            {
                job.Fortschritt = 0;
                job.Status = LANG_DE ? "Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://vendor.example/ erwerben." : "Test phase finished! If you like EasySync, you can buy it on https://vendor-en.example/ .";
                return;
            }

            // The URIs come from the raw configured paths and are used only to detect UNC paths
            // and read the host; "\\server\share\x" gives IsUnc true and Host "server".
            Uri src = new Uri(job.Ausgangsordner);
            Uri dest = new Uri(job.Zielordner);

            // A password that cannot be decrypted counts as empty, and an empty password means no
            // network login is tried.
            string passwort = "";
            try
            {
                passwort = Encryption.DecryptString(job.Pass, "FolderSync");
            }
            catch (Exception)
            {
                passwort = "";
            }

            // A login is tried only when the source or target is not reachable and both a user
            // name and a password are set. Reachable folders never trigger it.
            if (!Directory.Exists(diSource.FullName) || !Directory.Exists(diTarget.FullName))
            {
                if (job.User != "" && passwort != "")
                {
                    Log("Try login");
                    try
                    {
                        if (src.IsUnc && !src.IsLoopback)
                        {
                            Log("Network connection source host:" + src.Host + " User:" + job.User);
                            // A NetworkConnection is constructed for the bare host share with the
                            // job's credentials and is not kept in a variable afterwards.
                            new NetworkConnection.NetworkConnection(@"\\" + src.Host, new NetworkCredential(job.User, passwort));
                            Log("Network connection done");

                        }
                        if (dest.IsUnc && !dest.IsLoopback)
                        {
                            Log("Network connection destination host:" + dest.Host + " User:" + job.User);
                            new NetworkConnection.NetworkConnection(@"\\" + dest.Host, new NetworkCredential(job.User, passwort));
                            Log("Network connection done");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed login is only reported; SyncDir still runs and reports the
                        // unreachable folder itself.
                        Log((LANG_DE ? "Netzwerkverbindung nicht möglich (Zugangsdaten korrekt?): " : "Network connection not possible (access data correct?): ") + ex.Message, true);
                    }
                }
            }

            // First the one-way copy. Then either the reverse copy or the deletion runs, never
            // both, so two-way jobs never delete files.
            SyncDir(diSource, diTarget, job);

            if (job.Option_Beidseitig)
            {
                SyncDir(diTarget, diSource, job);
            }
            else
            {
                // Deletion is skipped when the source root does not exist, so an unreachable
                // source cannot empty the target.
                if (job.Option_Loeschen && diSource.Exists)
                    DeleteinTarget(diTarget, diSource, job);
            }

            // The final status holds the finishing time and the number of files counted by SyncDir
            // for this job.
            job.Fortschritt = 0;
            if (LANG_DE)
            {
                job.Status = "Zuletzt beendet: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + ". Es wurden " + kopiert.ToString() + " Dateien synchronisiert";
            }
            else
            {
                job.Status = "Last finished: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + ". " + kopiert.ToString() + " files synchronized";
            }

        });

        // Runs back on the UI thread after the await. Clicking the notification restores the
        // window.
        if (Konfigurationsdaten.Notification)
        {
            var notificationManager = new NotificationManager();
            notificationManager.Show("Easy Sync", (LANG_DE ? "Synchronisation " : "Synchronization") + job.Name + (LANG_DE ? " abgeschlossen" : " completed"), NotificationType.Success, "", null, onClick: () => RestoreWindow());
        }

        // Re-enabling the UI and clearing AKTIV come last, after the notification, and also happen
        // when the trial check ended the run early.
        TopBar.IsEnabled = true;
        Aufgabenlistview.IsEnabled = true;
        AKTIV = false;

    }


    private async void Alle_Synchronisieren(bool NOTIMER)
    {
        if (PAUSE_DIALOG)
            return;

        if (AKTIV)
            return;

        AKTIV = true;
        kopiert = 0;

        TopBar.IsEnabled = false;
        Aufgabenlistview.IsEnabled = false;

        // Set only when at least one job actually reached execution. A tick that only counts down
        // therefore shows no notification.
        bool WASGEMACHT = false;

        await Task.Run(() =>
        {
            Log("Sync tasks run");

            // The jobs run one after another in collection order on the background thread. Each
            // job's status and progress are updated from that thread.
            foreach (Aufgabe aufgaben in AufgabenCollection)
            {
                Log("Sync task run");
                // A manual or startup run zeroes every countdown first. Every job then runs, even
                // those whose timer is not active.
                if (NOTIMER)
                {
                    aufgaben.Timer2 = 0;
                }

                // Countdown trace for Timer = 5: ticks 1 to 5 show 5, 4, 3, 2, 1 and decrement.
                // Tick 6 sees 0, runs the job and resets to 5, so the job runs every sixth minute.
                // A job with an inactive timer never counts down, and only manual or startup runs
                // reach it unless its Timer is 0.
                if (aufgaben.Timer2 > 0)
                {
                    if (aufgaben.Timer_aktiv)
                    {
                        aufgaben.Status = (LANG_DE ? "Nächste Ausführung in " + aufgaben.Timer2 + " Minute(n)" : "Next sync in " + aufgaben.Timer2 + " minute(s)");
                        aufgaben.Timer2 = aufgaben.Timer2 - 1;
                    }
                    else
                        aufgaben.Status = (LANG_DE ? "Automatische Ausführung nicht geplant" : "Automatic sync not planned");


                }
                else
                {
                    WASGEMACHT = true;

                    // The countdown restarts from the full Timer value before the job runs,
                    // whatever the outcome of the run.
                    aufgaben.Timer2 = aufgaben.Timer;

                    kopiert = 0;
                    // The counters change in memory only. They reach the file at the next
                    // SaveKonfig, which happens only after a dialog is confirmed.
                    ca = ca + 1;
                    cb = cb - 1;
                    // ScrollIntoView must run on the UI thread, so the background task waits on
                    // Dispatcher.Invoke for it.
                    Dispatcher.Invoke(() => Aufgabenlistview.ScrollIntoView(aufgaben));

                    DirectoryInfo diSource;
                    if (!aufgaben.Ausgangsordner.StartsWith(@"\"))
                    {
                        diSource = new DirectoryInfo(@"\\?\" + aufgaben.Ausgangsordner);
                    }
                    else
                    {
                        diSource = new DirectoryInfo(aufgaben.Ausgangsordner);
                    }

                    DirectoryInfo diTarget;
                    if (!aufgaben.Zielordner.StartsWith(@"\"))
                    {
                        diTarget = new DirectoryInfo(@"\\?\" + aufgaben.Zielordner);
                    }
                    else
                    {
                        diTarget = new DirectoryInfo(aufgaben.Zielordner);
                    }
                    aufgaben.Fortschritt = 0;
                    Log((LANG_DE ? "Synchronisierung gestartet: " : "Synchronize") + aufgaben.Name + " : " + aufgaben.Ausgangsordner + " -> " + aufgaben.Zielordner, true);

                    // The trial check is made per job. Each due job gets the message and the loop
                    // goes on to the next job.
                    if (dov > 20)
                    {
                        aufgaben.Fortschritt = 0;
                        aufgaben.Status = LANG_DE ? "Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://vendor.example/ erwerben." : "Test phase finished! If you like EasySync, you can buy it on https://vendor-en.example/ .";
                        
                    }
                    else
                    {
                        Uri src = new Uri(aufgaben.Ausgangsordner);
                        Uri dest = new Uri(aufgaben.Zielordner);

                        string passwort = "";
                        try
                        {
                            passwort = Encryption.DecryptString(aufgaben.Pass, "FolderSync");
                        }
                        catch (Exception)
                        {
                            passwort = "";
                        }

                        if (!Directory.Exists(diSource.FullName) || !Directory.Exists(diTarget.FullName))
                        {
                            if (aufgaben.User != "" && passwort != "")
                            {
                                try
                                {
                                    if (src.IsUnc && !src.IsLoopback)
                                    {
                                        Log("Network connection source host:" + src.Host + " User:" + aufgaben.User);
                                        new NetworkConnection.NetworkConnection(@"\\" + src.Host, new NetworkCredential(aufgaben.User, passwort));
                                    }
                                    if (dest.IsUnc && !dest.IsLoopback)
                                    {
                                        Log("Network connection destination host:" + dest.Host + " User:" + aufgaben.User);
                                        new NetworkConnection.NetworkConnection(@"\\" + dest.Host, new NetworkCredential(aufgaben.User, passwort));
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Log((LANG_DE ? "Netzwerkverbindung nicht möglich (Zugangsdaten korrekt?): " : "Network connection not possible (access data correct?): ") + ex.Message, true);
                                }
                            }

                        }

                        // The status is set before SyncDir, which replaces it as soon as it starts
                        // scanning.
                        aufgaben.Status = LANG_DE ? "Prüfe Ordner" : "Checking folder";


                        // The same sequence as in Einen_Synchronisieren: copy, then either the
                        // reverse copy or the deletion, depending on the two-way option.
                        SyncDir(diSource, diTarget, aufgaben);

                        if (aufgaben.Option_Beidseitig)
                        {
                            SyncDir(diTarget, diSource, aufgaben);

                        }
                        else
                        {
                            if (aufgaben.Option_Loeschen && diSource.Exists)
                                DeleteinTarget(diTarget, diSource, aufgaben);
                        }

                        aufgaben.Fortschritt = 0;
                        if (LANG_DE) {
                            aufgaben.Status = "Zuletzt beendet: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + ". Es wurden " + kopiert.ToString() + " Dateien synchronisiert";
                        }
                        else {
                            aufgaben.Status = "Last finished: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + ". " + kopiert.ToString() + " files synchronized";
                        }
                    }

                }
            }
        });

        // The summary notification is always in German and appears only when at least one job
        // actually ran.
        if (WASGEMACHT && Konfigurationsdaten.Notification)
        {
            var notificationManager = new NotificationManager();
            notificationManager.Show("Easy Sync", "Alle Synchronisationen abgeschlossen", NotificationType.Success, "", null, onClick: () => RestoreWindow());
        }

        // The UI is re-enabled and AKTIV cleared only after all jobs are done; no job can start in
        // between.
        TopBar.IsEnabled = true;
        Aufgabenlistview.IsEnabled = true;
        AKTIV = false;
    }

    private void Btn_sync_all_Click(object sender, RoutedEventArgs e)
    {
        // The manual "sync all" button runs every job now, using the same path as the startup
        // timer.
        Alle_Synchronisieren(true);
    }
    #endregion

    private void RestoreWindow()
    {
        // Used by notification clicks; restoring also triggers the tray and taskbar swap in
        // Hauptfenster_StateChanged.
        WindowState = WindowState.Normal;
    }




    #region Job menu
    #region Button / menu Click Actions

    private void Aendern_Click(object sender, RoutedEventArgs e)
    {
        // Set before the dialog opens, so timer ticks during editing do nothing; it is cleared at
        // the end whether the dialog was confirmed or not.
        PAUSE_DIALOG = true;
        // The edited job comes from the button's bound CommandParameter. If it is not an Aufgabe,
        // no dialog is shown.
        Aufgabe sAufgabe = (sender as Button).CommandParameter as Aufgabe;
        if (sAufgabe != null)
        {
            // The password is stored encrypted, so it is decrypted into the dialog's password box
            // first. An empty stored password is put in as an empty string without decrypting.
            Konfiguration_Auftrag meinedialog = new Konfiguration_Auftrag(sAufgabe);
            //plain textboxen
            if (sAufgabe.Pass != "")
                meinedialog.tb_pass.Password = Encryption.DecryptString(sAufgabe.Pass, "FolderSync");
            else
                meinedialog.tb_pass.Password = "";

            // The delay control is preset with the job's Timer value in minutes.
            meinedialog.UD_SyncTimer_Delay.Value = sAufgabe.Timer;

            // ShowDialog is modal; only true means confirmed, while false or null leaves the job
            // unchanged.
            bool? result = meinedialog.ShowDialog();
            if (result == true)
            {
                //plain textboxen
                sAufgabe.Name = meinedialog.name;
                sAufgabe.Ausgangsordner = meinedialog.ausgangsordner;
                sAufgabe.Zielordner = meinedialog.zielordner;
                sAufgabe.User = meinedialog.user;
                // The password is encrypted again on every save, even if unchanged or empty.
                sAufgabe.Pass = Encryption.EncryptString(meinedialog.tb_pass.Password, "FolderSync");
                sAufgabe.Timer = meinedialog.timer;
                // Changing the interval restarts the countdown from the new value at once.
                sAufgabe.Timer2 = sAufgabe.Timer;

                sAufgabe.Timer_aktiv = meinedialog.Timer_aktiv;
                sAufgabe.Option_Loeschen = meinedialog.Option_Loeschen;
                sAufgabe.Option_System = meinedialog.Option_System;
                sAufgabe.Option_Unterordner = meinedialog.Option_Unterordner;
                sAufgabe.Option_InUse = meinedialog.Option_InUse;
                sAufgabe.Option_Versteckt = meinedialog.Option_Versteckt;
                sAufgabe.Option_Beidseitig = meinedialog.Option_Beidseitig;
                sAufgabe.Liste_Include = meinedialog.Liste_Include;
                sAufgabe.Liste_Exclude = meinedialog.Liste_Exclude;
                sAufgabe.Tage_Include = meinedialog.Tage_Include;
                //auf Festplatte sichern
                SaveJob();
            }
        }
        PAUSE_DIALOG = false;
    }




    private void EditContextMenu_Click(object sender, RoutedEventArgs e)
    {
        PAUSE_DIALOG = true;
        // The job comes from the CommandParameter of the clicked menu item (e.OriginalSource), not
        // from the sender.
        Aufgabe sAufgabe = ((MenuItem)e.OriginalSource).CommandParameter as Aufgabe;
        Konfiguration_Auftrag meinedialog = new Konfiguration_Auftrag(sAufgabe);

        if (sAufgabe.Pass != "")
            meinedialog.tb_pass.Password = Encryption.DecryptString(sAufgabe.Pass, "FolderSync");
        else
            meinedialog.tb_pass.Password = "";

        // The delay control is preset with the job's Timer value in minutes, as in Aendern_Click.
        meinedialog.UD_SyncTimer_Delay.Value = sAufgabe.Timer;

        bool? result = meinedialog.ShowDialog();
        if (result == true)
        {
            //plain textboxen
            sAufgabe.Name = meinedialog.name;
            sAufgabe.Ausgangsordner = meinedialog.ausgangsordner;
            sAufgabe.Zielordner = meinedialog.zielordner;
            sAufgabe.User = meinedialog.user;
            sAufgabe.Pass = Encryption.EncryptString(meinedialog.tb_pass.Password, "FolderSync");
            sAufgabe.Timer = meinedialog.timer;
            // As in Aendern_Click, the countdown restarts from the newly entered interval.
            sAufgabe.Timer2 = sAufgabe.Timer;

            sAufgabe.Timer_aktiv = meinedialog.Timer_aktiv;
            sAufgabe.Option_Loeschen = meinedialog.Option_Loeschen;
            sAufgabe.Option_System = meinedialog.Option_System;
            sAufgabe.Option_Unterordner = meinedialog.Option_Unterordner;
            sAufgabe.Option_InUse = meinedialog.Option_InUse;
            sAufgabe.Option_Versteckt = meinedialog.Option_Versteckt;
            sAufgabe.Option_Beidseitig = meinedialog.Option_Beidseitig;
            sAufgabe.Tage_Include = meinedialog.Tage_Include;
            sAufgabe.Liste_Include = meinedialog.Liste_Include;
            sAufgabe.Liste_Exclude = meinedialog.Liste_Exclude;

            //auf Festplatte sichern
            SaveJob();
        }
        PAUSE_DIALOG = false;
    }


    private void Loeschen_Click(object sender, RoutedEventArgs e)
    {

        // The job is removed, the list saved, and then cleared and reloaded from the file. The
        // reload renumbers IDs and also resets every other job's status, progress and countdown.
        AufgabenCollection.Remove((sender as Button).CommandParameter as Aufgabe);
        //auf Festplatte sichern
        SaveJob();
        AufgabenCollection.Clear();
        LadeAufgaben();
    }




    private void RemoveContextMenu_Click(object sender, RoutedEventArgs e)
    {
        // Same as Loeschen_Click, but the job comes from the context menu item's CommandParameter.
        AufgabenCollection.Remove(((MenuItem)e.OriginalSource).CommandParameter as Aufgabe);
        //auf Festplatte sichern
        SaveJob();
        AufgabenCollection.Clear();
        LadeAufgaben();
    }

    private void Aufgabenlistview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // The job is taken from the DataContext of the clicked element. A double click on empty
        // space yields null and is ignored.
        Aufgabe si = ((FrameworkElement)e.OriginalSource).DataContext as Aufgabe;
        if (si == null) return;

        Einen_Synchronisieren(si);
    }

    private void SyncContextMenu_Click(object sender, RoutedEventArgs e)
    {
        // Runs only this job; it is ignored while another run is active or a dialog is open.
        Einen_Synchronisieren(((MenuItem)e.OriginalSource).CommandParameter as Aufgabe);
    }



    private void EinenAusfuehren_Click(object sender, RoutedEventArgs e)
    {
        // Runs the job bound to the clicked button's CommandParameter through the same single-job
        // path.
        Einen_Synchronisieren((sender as Button).CommandParameter as Aufgabe);
    }
    #endregion
    #endregion









    #region Grundeinstellungen
    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
        // The menu entry opens the same new-job flow as the button.
        NeueSicherung_Click(sender, e);
    }

    /// <summary>
    /// Eine Neue Sicherung konfigurieren
    /// </summary>
    private async void NeueSicherung_Click(object sender, RoutedEventArgs e)
    {
        // Blocks timer runs while the warning and the job dialog are open.
        PAUSE_DIALOG = true;
        // The button text is German in both languages.
        var mySettings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "Verstanden" };

        // The data-loss warning is shown only until it has been seen once. The flag is set in
        // memory even if the dialog is cancelled, but it reaches the file only through the
        // SaveKonfig call on confirmation.
        if (!Konfigurationsdaten.Warnung)
        {
            if (LANG_DE)
            {
                await this.ShowMessageAsync("Hinweis !", "Das Programm kopiert Dateien in den gewählten Zielordner. Je nach Einstellungen werden Dateien im Zielordner ohne weite Rückfrage überschrieben und/oder gelöscht. Bitte konfigurieren Sie die Synchronisation im folgenden Dialog mit Bedacht! ", MessageDialogStyle.Affirmative, mySettings);
            }
            else
            {
                await this.ShowMessageAsync("Warning !", "The program copies files to the selected destination folder. Depending on the settings, files in the target folder are overwritten and / or deleted without further confirmation. Please configure the synchronization carefully in the following dialog! ", MessageDialogStyle.Affirmative, mySettings);
            }
        }
        Konfigurationsdaten.Warnung = true;

        // Defaults for a new job: a five-minute active timer, subfolders on, hidden, system and
        // in-use files off, and no filters.
        Aufgabe sAufgabe = new Aufgabe();
        sAufgabe.Name = "";
        sAufgabe.Ausgangsordner = "";
        sAufgabe.Zielordner = "";
        sAufgabe.User = "";
        sAufgabe.Pass = "";
        sAufgabe.Timer = 5;
        sAufgabe.Timer_aktiv = true;
        sAufgabe.Option_Unterordner = true;
        sAufgabe.Option_InUse = false;
        sAufgabe.Option_System = false;
        sAufgabe.Option_Versteckt = false;
        sAufgabe.Status = "Pause";
        sAufgabe.Fortschritt = 0;
        sAufgabe.Tage_Include =0;
        // The new job's ID is its future position at the end of the collection.
        sAufgabe.ID = AufgabenCollection.Count;
        sAufgabe.Liste_Include = new List<string>();
        sAufgabe.Liste_Exclude = new List<string>();

        Konfiguration_Auftrag meinedialog = new Konfiguration_Auftrag(sAufgabe);
        // The empty default password goes into the dialog as it is, without decrypting.
        meinedialog.tb_pass.Password = sAufgabe.Pass;

        bool? result = meinedialog.ShowDialog();
        if (result == true)
        {
            //plain texttboxen
            sAufgabe.Name = meinedialog.name;
            sAufgabe.Ausgangsordner = meinedialog.ausgangsordner;
            sAufgabe.Zielordner = meinedialog.zielordner;
            sAufgabe.User = meinedialog.user;
            // The entered password is stored only in encrypted form.
            sAufgabe.Pass = Encryption.EncryptString(meinedialog.tb_pass.Password, "FolderSync");
            sAufgabe.Timer = meinedialog.timer;

            sAufgabe.Timer_aktiv = meinedialog.Timer_aktiv;
            sAufgabe.Option_Loeschen = meinedialog.Option_Loeschen;
            sAufgabe.Option_System = meinedialog.Option_System;
            sAufgabe.Option_Unterordner = meinedialog.Option_Unterordner;
            sAufgabe.Option_InUse = meinedialog.Option_InUse;
            sAufgabe.Option_Versteckt = meinedialog.Option_Versteckt;
            sAufgabe.Option_Beidseitig = meinedialog.Option_Beidseitig;
            sAufgabe.Tage_Include = meinedialog.Tage_Include;
            sAufgabe.Liste_Include = meinedialog.Liste_Include;
            sAufgabe.Liste_Exclude = meinedialog.Liste_Exclude;
            // The job is added only on confirmation; a cancelled dialog discards it.
            AufgabenCollection.Add(sAufgabe);

            //auf Festplatte sichern
            SaveJob();
            // Saves the first-use warning flag. SaveKonfig leaves ciphertext in memory, so the
            // reload right after restores plaintext.
            SaveKonfig();
            LadeKonfiguration();
        }
        PAUSE_DIALOG = false;
    }
    
    /// <summary>
    /// Infodialog
    /// </summary>
    private void Btn_info_Click(object sender, RoutedEventArgs e)
    {
        // Blocks timer runs while the info dialog is open.
        PAUSE_DIALOG = true;
        Info meinedialog = new Info();
        // The info dialog shows a snapshot of the in-memory log, at most 500 lines, taken when it
        // opens.
        meinedialog.logbox.Text = string.Join(Environment.NewLine, logdatei);
        meinedialog.ShowDialog();
        PAUSE_DIALOG = false;
    }

    /// <summary>
    /// Konfigurationsdialog
    /// </summary>
    private async void Tile_Click(object sender, RoutedEventArgs e)
    {
        PAUSE_DIALOG = true;
        Konfiguration meinedialog = new Konfiguration(Konfigurationsdaten);
        // The registration boxes are locked when a name is already stored or the check has already
        // passed; only an unregistered program lets the user enter data.
        if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) || SHARE == false)
        {
            meinedialog.tb_RegName.IsEnabled = false;
            meinedialog.tb_RegNr1.IsEnabled = false;
            meinedialog.tb_RegNr2.IsEnabled = false;
            meinedialog.tb_RegNr3.IsEnabled = false;
            meinedialog.tb_RegNr4.IsEnabled = false;
        }
        bool? result = meinedialog.ShowDialog();
        if (result == true)
        {
            // All dialog values are copied first and trimmed below, so stray spaces do not break
            // the string comparison.
            Konfigurationsdaten.RegName = meinedialog.RegName;
            Konfigurationsdaten.RegNR1 = meinedialog.RegNr1;
            Konfigurationsdaten.RegNR2 = meinedialog.RegNr2;
            Konfigurationsdaten.RegNR3 = meinedialog.RegNr3;
            Konfigurationsdaten.RegNR4 = meinedialog.RegNr4;
            Konfigurationsdaten.Autostart = meinedialog.Autostart;
            Konfigurationsdaten.Info = meinedialog.Info;
            Konfigurationsdaten.Sync_Start = meinedialog.SyncStart;
            Konfigurationsdaten.Sync_Timer = meinedialog.SyncTimer;
            Konfigurationsdaten.Sync_Timer_Delay = meinedialog.SyncTimer_Delay;
            Konfigurationsdaten.Notification = meinedialog.Notification;
            Konfigurationsdaten.RegName = Konfigurationsdaten.RegName.Trim();
            Konfigurationsdaten.RegNR1 = Konfigurationsdaten.RegNR1.Trim();
            Konfigurationsdaten.RegNR2 = Konfigurationsdaten.RegNR2.Trim();
            Konfigurationsdaten.RegNR3 = Konfigurationsdaten.RegNR3.Trim();
            Konfigurationsdaten.RegNR4 = Konfigurationsdaten.RegNR4.Trim();
            // Same registration check as in the constructor. A match marks the program as
            // registered; a mismatch or partial entry clears all five fields.
            if ((Konfigurationsdaten.RegName != null && Konfigurationsdaten.RegName != "") && (Konfigurationsdaten.RegNR1 != null && Konfigurationsdaten.RegNR1 != "") && (Konfigurationsdaten.RegNR2 != null && Konfigurationsdaten.RegNR2 != "") && (Konfigurationsdaten.RegNR3 != null && Konfigurationsdaten.RegNR3 != "") && (Konfigurationsdaten.RegNR4 != null && Konfigurationsdaten.RegNR4 != ""))
            {
                var rn1 = 0;
                var rn2 = 0;
                var rn4 = 0;
                try
                {
                    rn1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 +  Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                    rn2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                    rn4 = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                }
                catch
                {
                    rn1 = 0;
                    rn2 = 0;
                    rn4 = 0;
                }
                for (var i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                {
                    var c = Konfigurationsdaten.RegName[i];
                    rn1 = rn1 + 4 + ((c * 10) / 3) + (rn4 * 2);
                    rn2 = rn2 + 5 + ((c * 5) / 2) + (rn4 * 3);
                }
                while (rn1 > 9999) rn1 = rn1 - 10000;
                while (rn2 > 9999) rn2 = rn2 - 10000;
                while (rn1 < 1000) rn1 = rn1 + 1000;
                while (rn2 < 1000) rn2 = rn2 + 1000;
                var rnf = rn1 + "-" + rn2 + "-" + PrgID + "-" + rn4;
                var rnfe = (Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4);
                if (rnf == rnfe)
                {
                    // The thank-you message appears only when the boxes were editable, i.e. for a
                    // newly entered registration, not when an existing one is checked again.
                    if (meinedialog.tb_RegName.IsEnabled == true)
                    {
                        var mySettings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                        if (LANG_DE)
                        {
                            await this.ShowMessageAsync("Danke für Ihre Registrierung!", "Das Programm wurde für sie unter dem Namen " + Konfigurationsdaten.RegName + " registriert.", MessageDialogStyle.Affirmative, mySettings);
                        }
                        else
                        {
                            await this.ShowMessageAsync("Thank you for your registration!", "EasySync is registered under the name "+ Konfigurationsdaten.RegName + ".", MessageDialogStyle.Affirmative, mySettings);
                        }
                    }
                    SHARE = false;
                }
                else
                {
                    // Wrong data is wiped before saving, so an invalid registration is never
                    // stored.
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                    var mySettings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                    if (LANG_DE)
                    {
                        await this.ShowMessageAsync("Fehler!", "Die angegebenen Registrierungsdaten sind nicht korrekt.", MessageDialogStyle.Affirmative, mySettings);
                    }
                    else
                    {
                        await this.ShowMessageAsync("Error!", "The specified registration datas are incorrect.", MessageDialogStyle.Affirmative, mySettings);
                    }
                }
            }
            else if ((Konfigurationsdaten.RegName != null && Konfigurationsdaten.RegName != "") || (Konfigurationsdaten.RegNR1 != null && Konfigurationsdaten.RegNR1 != "") || (Konfigurationsdaten.RegNR2 != null && Konfigurationsdaten.RegNR2 != "") || (Konfigurationsdaten.RegNR3 != null && Konfigurationsdaten.RegNR3 != "") || (Konfigurationsdaten.RegNR4 != null && Konfigurationsdaten.RegNR4 != ""))
            {
                // A partial entry (some fields filled, others empty) is also wiped and reported as
                // incomplete.
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                SHARE = true;
                var mySettings = new MetroDialogSettings() { AnimateShow = true, AnimateHide = true, AffirmativeButtonText = "OK" };
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler!", "Die angegebenen Registrierungsdaten sind nicht vollständig.", MessageDialogStyle.Affirmative, mySettings);
                }
                else
                {
                    await this.ShowMessageAsync("Error!", "The specified registration datas are incomplete.", MessageDialogStyle.Affirmative, mySettings);
                }
            }
            // The Run key is updated right away to match the new autostart choice, with the same
            // ignored failures as at startup.
            if (Konfigurationsdaten.Autostart == true)
            {
                try
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rk.SetValue(curAssembly.GetName().Name, curAssembly.Location + " autostart");
                    }
                }
                catch
                {
                    // ignored
                }
            }
            else
            {
                try
                {
                    using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rk.DeleteValue(curAssembly.GetName().Name);
                    }
                }
                catch
                {
                    // ignored
                }
            }
            // Saves with the registration fields encrypted, then reloads to get plaintext values
            // back in memory.
            SaveKonfig();
            LadeKonfiguration();
        }
        // Cleared after any awaited message box, so timer runs resume only after the dialogs are
        // gone.
        PAUSE_DIALOG = false;
    }
    #endregion


    /// <summary>
    /// On load
    /// </summary>
    private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // Without the Info setting nothing changes here: the window keeps its taskbar button when
        // minimised, and the tray icon stays hidden.
        if (Konfigurationsdaten.Info)
            switch (WindowState)
            {
                case WindowState.Normal:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                case WindowState.Minimized:
                    nIcon.Visible = true;
                    ShowInTaskbar = false;
                    break;
                case WindowState.Maximized:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                default:
                    break;
            }
    }

    /// <summary>
    /// Window state  changed
    /// </summary>
    private void Hauptfenster_StateChanged(object sender, EventArgs e)
    {
        // When Info is on, minimising swaps the taskbar button for the tray icon, and restoring or
        // maximising swaps back.
        if (Konfigurationsdaten.Info)
            switch (WindowState)
            {
                case WindowState.Normal:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                case WindowState.Minimized:
                    nIcon.Visible = true;
                    ShowInTaskbar = false;
                    break;
                case WindowState.Maximized:
                    nIcon.Visible = false;
                    ShowInTaskbar = true;
                    break;
                default:
                    break;
            }

    }

    private void Hauptfenster_Closed(object sender, EventArgs e)
    {
        // The icon is hidden first, so it does not stay in the notification area after the process
        // ends.
        nIcon.Visible = false;
        try
        {
            // The log file is rewritten with the in-memory lines (at most 500), not appended. Any
            // write failure is ignored.
            StreamWriter sw = new StreamWriter(Logdatei);
            logdatei.ForEach(sw.WriteLine);
            sw.Close();
        }
        catch (Exception)
        {
            // ignored
        }
        // Required because ShutdownMode is OnExplicitShutdown: closing the window alone would
        // leave the process running.
        Application.Current.Shutdown();
    }
}
}
