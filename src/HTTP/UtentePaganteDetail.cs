/*
 * Holds one person's details (code, names, tax code, birth date, sex, birth province and city) as
 * a bindable object. Every public property except tipo writes its backing member and then raises
 * PropertyChanged through NotifyPropertyChanged, so listeners such as data-bound views learn of
 * each change.
 */
using System;
using System.ComponentModel;

namespace com.albedex.velmevex.HTTP
{
    public class UtentePaganteDetail : INotifyPropertyChanged
    {

        #region Attributi

        private int _codice { get; set; }
        private string _nome;
        private string _cognome;
        private string _codiceFiscale { get; set; }
        private string _dataNascita;
        /// <summary>
        /// DataNascita and DataNascitaDT are stored separately; setting one never updates the
        /// other, so callers must keep them consistent.
        /// </summary>
        private DateTime _dataNascitaDT;
        private string _sesso;
        private string _provinciaDiNascita;
        private string _cittaDiNascita;
        /// <summary>
        /// Unlike the other properties, tipo raises no PropertyChanged, so bound listeners are not
        /// told when it changes.
        /// </summary>
        public string tipo { get; set; }
        #endregion

        #region Getter & Setter
        public int Codice
        {
            get { return _codice; }
            // Setters raise the event on every assignment, even when the value is unchanged; the
            // string must match the property name exactly, so renaming a property means editing
            // its literal too.
            set { _codice = value; NotifyPropertyChanged("Codice"); }
        }

        public string Nome
        {
            get { return _nome; }
            set { _nome = value; NotifyPropertyChanged("Nome"); }
        }

        public string Cognome
        {
            get { return _cognome; }
            set { _cognome = value; NotifyPropertyChanged("Cognome"); }
        }

        public string CodiceFiscale
        {
            get { return _codiceFiscale; }
            set { _codiceFiscale = value; NotifyPropertyChanged("CodiceFiscale"); }
        }

        public string DataNascita
        {
            get { return _dataNascita; }
            set { _dataNascita = value; NotifyPropertyChanged("DataNascita"); }
        }
        public DateTime DataNascitaDT
        {
            get { return _dataNascitaDT; }
            set { _dataNascitaDT = value; NotifyPropertyChanged("DataNascitaDT"); }
        }
        public string Sesso
        {
            get { return _sesso; }
            set { _sesso = value; NotifyPropertyChanged("Sesso"); }
        }

        public string ProvinciaNascita
        {
            get { return _provinciaDiNascita; }
            set { _provinciaDiNascita = value; NotifyPropertyChanged("ProvinciaNascita"); }
        }

        public string CittaNascita
        {
            get { return _cittaDiNascita; }
            set { _cittaDiNascita = value; NotifyPropertyChanged("CittaNascita"); }
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no handlers attached, PropertyChanged is null and nothing is raised.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
