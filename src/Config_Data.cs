/*
 * Holds application-wide settings as properties with backing fields. Each setter stores the value
 * and then raises PropertyChanged under the property's own name, even when the value is unchanged.
 * The properties are independent of each other: no setter checks or adjusts another field, and
 * none validates its value.
 */
using System.ComponentModel;

namespace EasySync
{
    public class Config_Data : INotifyPropertyChanged
    {
        private string regname;
        public string RegName
        {
            get { return regname; }
            set
            {
                regname = value;
                NotifyPropertyChanged("RegName");
            }
        }

        private string regnr1;
        /// <summary>
        /// RegNR1 to RegNR4 are four separate strings; no code here joins them or checks their
        /// format.
        /// </summary>
        public string RegNR1
        {
            get { return regnr1; }
            set
            {
                regnr1 = value;
                NotifyPropertyChanged("RegNR1");
            }
        }

        private string regnr2;
        public string RegNR2
        {
            get { return regnr2; }
            set
            {
                regnr2 = value;
                NotifyPropertyChanged("RegNR2");
            }
        }

        private string regnr3;
        public string RegNR3
        {
            get { return regnr3; }
            set
            {
                regnr3 = value;
                NotifyPropertyChanged("RegNR3");
            }
        }

        private string regnr4;
        public string RegNR4
        {
            get { return regnr4; }
            set
            {
                regnr4 = value;
                NotifyPropertyChanged("RegNR4");
            }
        }

        private string ca;
        public string CA
        {
            get { return ca; }
            set
            {
                ca = value;
                NotifyPropertyChanged("CA");
            }
        }

        private string cb;
        public string CB
        {
            get { return cb; }
            set
            {
                cb = value;
                NotifyPropertyChanged("CB");
            }
        }

        private bool notification;
        public bool Notification
        {
            get { return notification; }
            set
            {
                notification = value;
                NotifyPropertyChanged("Notification");
            }
        }

        private bool autostart;
        public bool Autostart
        {
            get { return autostart; }
            set
            {
                autostart = value;
                NotifyPropertyChanged("Autostart");
            }
        }

        private bool info;
        public bool Info
        {
            get { return info; }
            set
            {
                info = value;
                NotifyPropertyChanged("Info");
            }
        }

        private bool sync_start;
        public bool Sync_Start
        {
            get { return sync_start; }
            set
            {
                sync_start = value;
                NotifyPropertyChanged("Sync_Start");
            }
        }

        private bool sync_timer;
        /// <summary>
        /// Setting this flag does not change Sync_Timer_Delay, and the delay setter does not change
        /// this flag.
        /// </summary>
        public bool Sync_Timer
        {
            get { return sync_timer; }
            set
            {
                sync_timer = value;
                NotifyPropertyChanged("Sync_Timer");
            }
        }

        private int sync_timer_delay;
        /// <summary>
        /// Any int is stored, including zero and negatives; no unit or range is enforced here.
        /// </summary>
        public int Sync_Timer_Delay
        {
            get { return sync_timer_delay; }
            set
            {
                sync_timer_delay = value;
                NotifyPropertyChanged("Sync_Timer_Delay");
            }
        }

        private bool warnung;
        public bool Warnung
        {
            get { return warnung; }
            set
            {
                warnung = value;
                NotifyPropertyChanged("Warnung");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Inside this method, info refers to the string parameter, which hides the bool field of
        /// the same name. To reach the field here, write this.info.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
