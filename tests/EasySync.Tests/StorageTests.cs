using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using EasySync;
using Xunit;

namespace EasySync.Tests
{
    /// <summary>
    /// The stored data as the main window writes and reads it: the task file, the config file and
    /// the task passwords.
    /// </summary>
    public class StorageTests
    {
        // Written and read back as SaveJob / LadeAufgaben and SaveKonfig / LadeKonfiguration do.
        private static T RoundTrip<T>(T data)
        {
            var file = Path.GetTempFileName();
            try
            {
                using (var sw = new StreamWriter(file))
                { new XmlSerializer(typeof(T)).Serialize(sw, data); }
                using (var sr = new StreamReader(file))
                { return (T)new XmlSerializer(typeof(T)).Deserialize(sr); }
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static void AssertSameValues(object expected, object actual)
        {
            foreach (var property in expected.GetType().GetProperties())
            {
                Assert.Equal(property.GetValue(expected), property.GetValue(actual));
            }
        }

        [Fact]
        public void TaskPasswordIsStoredEncryptedAndReadBackWhole()
        {
            const string password = "Geheim ß€ 123!";

            var stored = Encryption.EncryptString(password, "FolderSync");

            Assert.NotEqual(password, stored);
            Assert.DoesNotContain(password, stored);
            Assert.Equal(password, Encryption.DecryptString(stored, "FolderSync"));
        }

        [Fact]
        public void TaskFileKeepsEveryValueOfEveryTask()
        {
            var tasks = new ObservableCollection<Aufgabe>
            {
                new Aufgabe
                {
                    ID = 0, Name = "Fotos", Ausgangsordner = @"C:\Bilder", Zielordner = @"\\nas\Sicherung\Bilder",
                    User = @"DOMÄNE\anna", Pass = Encryption.EncryptString("pw", "FolderSync"),
                    Timer = 15, Timer2 = 7, Timer_aktiv = true, Status = "Pause", Fortschritt = 40,
                    Option_Unterordner = true, Option_InUse = true, Option_Versteckt = false, Option_System = true,
                    Option_Loeschen = true, Option_Beidseitig = false, Tage_Include = 3,
                    Liste_Include = new List<string> { ".jpg", "Urlaub" }, Liste_Exclude = new List<string>()
                },
                new Aufgabe
                {
                    ID = 1, Name = "Dokumente", Ausgangsordner = @"D:\Dokumente", Zielordner = @"E:\Dokumente",
                    User = "", Pass = "", Timer = 5, Timer2 = 0, Timer_aktiv = false, Status = "Zuletzt beendet",
                    Option_Unterordner = false, Option_Versteckt = true, Option_Beidseitig = true,
                    Liste_Include = new List<string>(), Liste_Exclude = new List<string> { ".tmp", "~$" }
                }
            };

            var loaded = RoundTrip(tasks);

            Assert.Equal(2, loaded.Count);
            foreach (var pair in tasks.Zip(loaded, (expected, actual) => new { expected, actual }))
            {
                AssertSameValues(pair.expected, pair.actual);
            }
        }

        [Fact]
        public void ConfigFileKeepsEveryValue()
        {
            var config = new Config_Data
            {
                RegName = Encryption.EncryptString("Anna Müller", "FolderSync"),
                RegNR1 = "1", RegNR2 = "2", RegNR3 = "3", RegNR4 = "4",
                CA = Encryption.EncryptString("12", "FolderSync"), CB = Encryption.EncryptString("38", "FolderSync"),
                Notification = false, Autostart = true, Info = true, Sync_Start = true, Sync_Timer = true,
                Sync_Timer_Delay = 9, Warnung = true
            };

            AssertSameValues(config, RoundTrip(config));
        }
    }
}
