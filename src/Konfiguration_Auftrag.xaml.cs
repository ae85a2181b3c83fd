/*
 * Dialog for editing one sync task: the Aufgabe becomes the window's DataContext, while its
 * include and exclude lists are copied into list boxes by hand in the constructor. The OK button
 * trims and validates the input, and closes the dialog with a true result only when every check
 * passes. The caller then reads the settings back through the read-only properties, which query
 * the controls at call time. Message, prompt and folder-dialog texts switch between German and
 * English based on the culture captured when the window is created.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace EasySync
{
    /// <summary>
    /// Interaction logic for Konfiguration_Auftrag.xaml
    /// </summary>
    public partial class Konfiguration_Auftrag : MahApps.Metro.Controls.MetroWindow
    {
        #region Eigenschaften

        /// <summary>
        /// Each property reads its control live; the OK handler trims the name and both folder
        /// paths before closing, but the user text is returned as typed.
        /// </summary>
        public string name
        {  get { return tb_Bezeichung.Text; } }
        public string ausgangsordner
        { get { return tb_Ausgangsordner.Text; } }
        public string zielordner
        { get { return tb_Zielordner.Text; } }
        public string user
        { get { return tb_user.Text; } }

        /// <summary>
        /// A null up-down value falls back to 5, and Convert.ToInt32 rounds a fractional double to
        /// the nearest integer with ties to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public int timer
        { get { return Convert.ToInt32(UD_SyncTimer_Delay.Value ?? 5.0); } }
        public bool Timer_aktiv
        { get { return Option_SyncTimer.IsOn; } }
        
        public bool Option_Unterordner
        { get { return ts_Option_Unterordner.IsOn; } }
        public bool Option_InUse
        { get { return ts_Option_InUse.IsOn; } }
        public bool Option_Versteckt
        { get { return ts_Option_Versteckt.IsOn; } }
        public bool Option_System
        { get { return ts_Option_System.IsOn; } }
        public bool Option_Loeschen
        { get { return ts_Option_Loeschen.IsOn; } }
        public bool Option_Beidseitig
        { get { return ts_Option_Beidseitig.IsOn; } }
        /// <summary>
        /// A null value counts as 0, which the explanation text describes as considering all files.
        /// </summary>
        public int Tage_Include
        { get { return Convert.ToInt32(UD_Tage_Include.Value ?? 0); } }
        /// <summary>
        /// Builds a new list on every read, so changing the result does not touch the list box;
        /// each item is cast to string, so an item of another type would throw
        /// InvalidCastException.
        /// </summary>
        public List<string> Liste_Include
        {
            get
            {
                List<string> result = new List<string>();
                foreach (string s in lb_Include.Items)
                { result.Add(s); }
                return result;
            }
        }
        public List<string> Liste_Exclude
        {
            get
            {
                List<string> result = new List<string>();
                foreach (string s in lb_Exclude.Items)
                { result.Add(s); }
                return result;
            }
        }

        #endregion

        #region Klassenvariablen
        /// <summary>
        /// Captured once per window from the current thread's culture; every message, prompt and
        /// folder-dialog description branches on it.
        /// </summary>
        private bool LANG_DE = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "de";
        #endregion
        /// <summary>
        /// The list boxes get copies of the task's lists, so edits stay in the dialog until the
        /// caller reads Liste_Include and Liste_Exclude back.
        /// </summary>
        public Konfiguration_Auftrag(Aufgabe dataContext)
        {
            InitializeComponent ();
            this.DataContext = dataContext;
            foreach (var s in dataContext.Liste_Include)
            { lb_Include.Items.Add(s); }
            foreach (var s in dataContext.Liste_Exclude)
            { lb_Exclude.Items.Add(s); }
        }
        /// <summary>
        /// Focuses the name field once the window has loaded.
        /// </summary>
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            tb_Bezeichung.Focus();
        }



        /// <summary>
        /// The checks run in order, and only the first failure is reported while the dialog stays
        /// open. Writing the trimmed text back first makes whitespace-only entries fail as empty: a
        /// name of "  " becomes "" and triggers the name message. The two folder paths are compared
        /// as exact trimmed strings.
        /// </summary>
        private async void btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            tb_Bezeichung.Text = tb_Bezeichung.Text.Trim();
            tb_Ausgangsordner.Text = tb_Ausgangsordner.Text.Trim();
            tb_Zielordner.Text = tb_Zielordner.Text.Trim();
            if (tb_Bezeichung.Text == "")
            {
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler", "Bitte geben Sie eine Bezeichnung für diese Syncronisation an.");
                }
                else
                {
                    await this.ShowMessageAsync("Error", "Please assign any name for this sync task.");
                }
            }
            else if(tb_Ausgangsordner.Text == "")
            {
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen Ausgangsordner an.");
                }
                else
                {
                    await this.ShowMessageAsync("Error", "Please select source folder.");
                }
            }
            else if (tb_Zielordner.Text == "")
            {
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler", "Bitte geben Sie einen Zielordner an.");
                }
                else
                {
                    await this.ShowMessageAsync("Error", "Please select target folder.");
                }
            }
            else if (tb_Zielordner.Text == tb_Ausgangsordner.Text)
            {
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler", "Ausgangsordner und Zielordner sind identisch.");
                }
                else
                {
                    await this.ShowMessageAsync("Error", "Home and target folder are identical.");
                }
            }
            else if(lb_Include.Items.Count > 0 && lb_Exclude.Items.Count > 0)
            {
                // A task may filter by includes or by excludes but not both; the check passes when
                // either list is empty.
                if (LANG_DE)
                {
                    await this.ShowMessageAsync("Fehler", "Bitte schließen Sie nicht gleichzeitig Dateieendungen ein und aus.");
                }
                else
                {
                    await this.ShowMessageAsync("Error", "Please select includes OR! excludes.");
                }
            }
            else
            {
                // Closes the dialog with a true result, after which the caller reads the
                // properties.
                this.DialogResult = true;
            }

        }

        /// <summary>
        /// Opens a folder picker that starts at the current target text; Cancel or closing the
        /// picker leaves the text unchanged, and the using block disposes the Windows Forms dialog.
        /// </summary>
        private void btn_Folder_dst_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = this.tb_Zielordner.Text;
                if (LANG_DE)
                {
                    dialog.Description = "In welchem Ordner sollen die Dateien gespeichert werden?";
                }
                else
                {
                    dialog.Description = "In which folder should the files be saved?";
                }
                DialogResult result = dialog.ShowDialog();
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                this.tb_Zielordner.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same flow as the target picker, applied to the source folder.
        /// </summary>
        private void btn_Folder_src_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = this.tb_Ausgangsordner.Text;
                if (LANG_DE)
                {
                    dialog.Description = "Welcher Ordner soll synchronisiert werden?";
                }
                else
                {
                    dialog.Description = "Which folder should be synchronized?";
                }
                DialogResult result = dialog.ShowDialog();
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                this.tb_Ausgangsordner.Text = dialog.SelectedPath;
            }
        }


        /// <summary>
        /// An empty result, or null from a cancelled dialog, is skipped; duplicates and text with
        /// only spaces are added as they are.
        /// </summary>
        private void Btn_Add_Inklude_Click(object sender, RoutedEventArgs e)
        {
            string InputBoxResult;
            if (LANG_DE)
            {
                InputBoxResult = DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der im Dateinamen enthalten sein muss. Sie können auch eine Dateiendung angeben, damit nur bestimmte Dateitypen berücksichtigt werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.");
            }
            else
            {
                InputBoxResult = DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text that must be included in the file name. You can also specify a file extension so that only certain file types are considered (Example: .jpg for JPG Files). Case is not considered.");
            }
            if(!string.IsNullOrEmpty(InputBoxResult))
            {
                lb_Include.Items.Add(InputBoxResult);
            }
        }

        /// <summary>
        /// Removes the selected entry; SelectedIndex is -1 when nothing is selected, so the click
        /// then does nothing.
        /// </summary>
        private void Btn_Del_Include_Click(object sender, RoutedEventArgs e)
        {
            if(lb_Include.SelectedIndex > -1)
            {
                lb_Include.Items.RemoveAt(lb_Include.SelectedIndex);
            }
        }

        /// <summary>
        /// Counterpart of the include button for the exclude list; the OK button later rejects a
        /// task that has entries in both lists.
        /// </summary>
        private void Btn_Add_Exklude_Click(object sender, RoutedEventArgs e)
        {
            string InputBoxResult;
            if (LANG_DE)
            {
                InputBoxResult = DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der nicht im Dateinamen enthalten sein darf. Sie können auch eine Dateiendung angeben, damit bestimmte Dateitypen ausgeschlossen werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.");
            }
            else
            {
                InputBoxResult = DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text which may not be included in the file name. You can also specify a file extension to exclude file types (Example: .jpg for JPG Files). Case is not considered.");
            }
            if (!string.IsNullOrEmpty(InputBoxResult))
            {
                lb_Exclude.Items.Add(InputBoxResult);
            }
        }

        private void Btn_Del_Exclude_Click(object sender, RoutedEventArgs e)
        {
            if (lb_Exclude.SelectedIndex > -1)
            {
                lb_Exclude.Items.RemoveAt(lb_Exclude.SelectedIndex);
            }
        }

        /// <summary>
        /// This handler and the next keep the two-way and delete options mutually exclusive, so
        /// turning one on switches the other off. Switching one off raises the other handler, which
        /// acts only when IsOn is true, so the chain stops after one step.
        /// </summary>
        private void Ts_Option_Beidseitig_Toggled(object sender, EventArgs e)
        {
            if(ts_Option_Beidseitig.IsOn == true)
            {
                ts_Option_Loeschen.IsOn = false;
            }
        }

        private void Ts_Option_Loeschen_Toggled(object sender, EventArgs e)
        {
            if(ts_Option_Loeschen.IsOn == true)
            {
                ts_Option_Beidseitig.IsOn = false;
            }
        }

        /// <summary>
        /// Rebuilds the explanation with the current day count, so a value of 3 is inserted as "3"
        /// into the sentence; a null value prints as an empty string.
        /// </summary>
        private void UD_Tage_Include_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (LANG_DE)
            {
                this.TB_Tage.Text = "Es werden nur Dateien kopiert, die vor wenigstens " + this.UD_Tage_Include.Value.ToString() + " Tagen zuletzt geändert worden sind. Wird 0 angegeben, werden alle Dateien berücksichtigt.";
            }
            else
            {
                this.TB_Tage.Text = "Only files last changed before " + this.UD_Tage_Include.Value.ToString() + " days will be copied. 0 means all files will be copied.";
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            tb_Bezeichung.Focus();
        }
    }
}
