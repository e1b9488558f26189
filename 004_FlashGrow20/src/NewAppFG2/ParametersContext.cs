/*
 * Holds twelve integer tuning values, each starting at 50, plus an IStorage reference, all exposed
 * as read/write properties. It implements INotifyPropertyChanged, and NotifyPropertyChanged raises
 * that event with the name of the property passed to it.
 */
using System.ComponentModel;
using FlashGrow20.Data;

namespace NewAppFG2
{
    public class ParametersContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until assigned through Storage; the class only hands it back through the
        /// getter and does not use it itself.
        /// </summary>
        private IStorage _storage;
        /// <summary>
        /// Every tuning field starts at 50, and no range is enforced, so any int, including
        /// negative values, can be stored.
        /// </summary>
        private int _flatGrad = 50;
        private int _flatAngle = 50;
        private int _flatDif = 50;
        private int _ctrGrad = 50;
        private int _ctrDif = 50;
        private int _thrToBack = 50;
        private int _colorThr = 50;
        private int _chromaWeight = 50;
        private int _clrLatitude = 50;
        private int _hueTune = 50;
        private int _satPercent = 50;
        private int _lightPercent = 50;
        /// <summary>
        /// Stays null while no listener is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public IStorage Storage
        {
            get { return _storage; }
            set { _storage = value; }
        }

        public int FlatGrad
        {
            get { return _flatGrad; }
            set { _flatGrad = value; }
        }
        public int FlatAngle
        {
            get { return _flatAngle; }
            set { _flatAngle = value; }
        }
        public int FlatDif
        {
            get { return _flatDif; }
            set { _flatDif = value; }
        }
        public int CtrGrad
        {
            get { return _ctrGrad; }
            set { _ctrGrad = value; }
        }
        public int CtrDif
        {
            get { return _ctrDif; }
            set { _ctrDif = value; }
        }
        public int ThrToBack
        {
            get { return _thrToBack; }
            set { _thrToBack = value; }
        }
        public int ColorThr
        {
            get { return _colorThr; }
            set { _colorThr = value; }
        }
        public int ChromaWeight
        {
            get { return _chromaWeight; }
            set { _chromaWeight = value; }
        }
        public int ClrLatitude
        {
            get { return _clrLatitude; }
            set { _clrLatitude = value; }
        }
        public int HueTune
        {
            get { return _hueTune; }
            set { _hueTune = value; }
        }
        public int SatPercent
        {
            get { return _satPercent; }
            set { _satPercent = value; }
        }
        public int LightPercent
        {
            get { return _lightPercent; }
            set { _lightPercent = value; }
        }

        /// <summary>
        /// The event is copied to a local before the null check so that a handler removed on
        /// another thread between the check and the call cannot cause a NullReferenceException.
        /// Subclasses may override it to change how notification is raised.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
