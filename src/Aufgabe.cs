/*
 * Holds one Aufgabe record: each public property keeps its value in a private backing field, and
 * each setter stores the new value and then raises PropertyChanged with that property's name so
 * that subscribers can refresh. No setter compares the old and new values, so assigning an
 * unchanged value still raises the event. Nothing here validates input: strings and lists stay
 * null until assigned, and every int property accepts any value, including zero and negatives.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace EasySync
{
    public class Aufgabe : INotifyPropertyChanged
    {
        private int id;
        public int ID
        {
            get { return id; }
            set
            {
                id = value;
                // Listeners match on this literal, so it must equal the property name exactly. The
                // same holds for every setter below: if a property is renamed but its literal is
                // not, listeners wait for a name that is never raised.
                NotifyPropertyChanged("ID");
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string ausgangsordner;
        public string Ausgangsordner
        {
            get { return ausgangsordner; }
            set
            {
                ausgangsordner = value;
                NotifyPropertyChanged("Ausgangsordner");
            }
        }

        private string zielordner;
        public string Zielordner
        {
            get { return zielordner; }
            set
            {
                zielordner = value;
                NotifyPropertyChanged("Zielordner");
            }
        }

        private string user;
        public string User
        {
            get { return user; }
            set
            {
                user = value;
                NotifyPropertyChanged("User");
            }
        }

        private string pass;
        /// <summary>
        /// Stored and returned exactly as assigned; this class applies no transformation to the
        /// value.
        /// </summary>
        public string Pass
        {
            get { return pass; }
            set
            {
                pass = value;
                NotifyPropertyChanged("Pass");
            }
        }

        private int timer;
        public int Timer
        {
            get { return timer; }
            set
            {
                timer = value;
                NotifyPropertyChanged("Timer");
            }
        }

        private int timer2;
        /// <summary>
        /// Timer2 has its own backing field and is raised under its own name, and no code here ties
        /// its value to Timer.
        /// </summary>
        public int Timer2
        {
            get { return timer2; }
            set
            {
                timer2 = value;
                NotifyPropertyChanged("Timer2");
            }
        }

        private bool timer_aktiv;
        public bool Timer_aktiv
        {
            get { return timer_aktiv; }
            set
            {
                timer_aktiv = value;
                NotifyPropertyChanged("Timer_aktiv");
            }
        }

        private string status;
        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        private int fortschritt;
        /// <summary>
        /// No range is enforced, so values below 0 or above any expected maximum are stored and
        /// announced unchanged.
        /// </summary>
        public int Fortschritt
        {
            get { return fortschritt; }
            set
            {
                fortschritt = value;
                NotifyPropertyChanged("Fortschritt");
            }
        }

        private bool option_unterordner;
        public bool Option_Unterordner
        {
            get { return option_unterordner; }
            set
            {
                option_unterordner = value;
                NotifyPropertyChanged("Option_Unterordner");
            }
        }

        private bool option_inuse;
        public bool Option_InUse
        {
            get { return option_inuse; }
            set
            {
                option_inuse = value;
                NotifyPropertyChanged("Option_InUse");
            }
        }

        private bool option_versteckt;
        public bool Option_Versteckt
        {
            get { return option_versteckt; }
            set
            {
                option_versteckt = value;
                NotifyPropertyChanged("Option_Versteckt");
            }
        }

        private bool option_system;
        public bool Option_System
        {
            get { return option_system; }
            set
            {
                option_system = value;
                NotifyPropertyChanged("Option_System");
            }
        }

        private bool option_loeschen;
        public bool Option_Loeschen
        {
            get { return option_loeschen; }
            set
            {
                option_loeschen = value;
                NotifyPropertyChanged("Option_Loeschen");
            }
        }

        private bool option_beidseitig;
        public bool Option_Beidseitig
        {
            get { return option_beidseitig; }
            set
            {
                option_beidseitig = value;
                NotifyPropertyChanged("Option_Beidseitig");
            }
        }

        private int tage_include;
        /// <summary>
        /// Any int is accepted; this class does not check whether the value is positive.
        /// </summary>
        public int Tage_Include
        {
            get { return tage_include; }
            set
            {
                tage_include = value;
                NotifyPropertyChanged("Tage_Include");
            }
        }

        private List<string> liste_include;
        /// <summary>
        /// Only assigning a new list raises PropertyChanged. Calling Add or Remove on the list
        /// returned by the getter changes the shared instance without notification, because
        /// List&lt;T&gt; raises no change events.
        /// </summary>
        public List<string> Liste_Include
        {
            get { return liste_include; }
            set
            {
                liste_include = value;
                NotifyPropertyChanged("Liste_Include");
            }
        }

        private List<string> liste_exclude;
        /// <summary>
        /// The same applies here: all callers share the instance the getter returns, and changes
        /// made inside it are never announced.
        /// </summary>
        public List<string> Liste_Exclude
        {
            get { return liste_exclude; }
            set
            {
                liste_exclude = value;
                NotifyPropertyChanged("Liste_Exclude");
            }
        }

        /// <summary>
        /// The event is null until the first handler subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // The null-conditional call skips raising the event when there are no handlers.
            // Handlers run synchronously on the setter's thread, before the setter returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
