using System.Collections.Generic;
using System.ComponentModel;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The methods (count settings) of the settings store and the one in use, with the values of
    /// the plate being counted.
    /// </summary>
    public partial class MethodContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IStorage Storage { get; set; }
        public int UserId { get; set; }

        Method currentMethod;
        public Method CurrentMethod { get { return currentMethod; } set { currentMethod = value; NotifyPropertyChanged(nameof(CurrentMethod)); } }

        Colony currentColony;
        public Colony CurrentColony { get { return currentColony; } set { currentColony = value; NotifyPropertyChanged(nameof(CurrentColony)); } }

        public List<Colony> CurrentMethodColonies { get { return CurrentMethod?.colonyClassSettings?.Colonies; } }

        string plateId, blobColors, comments;
        public string PlateId { get { return plateId; } set { plateId = value; NotifyPropertyChanged(nameof(PlateId)); } }
        public string Comments { get { return comments; } set { comments = value; NotifyPropertyChanged(nameof(Comments)); } }
        /// <summary>
        /// The blob colours being picked on the image for the current colony class.
        /// </summary>
        public string BlobColors { get { return blobColors; } set { blobColors = value; NotifyPropertyChanged(nameof(BlobColors)); } }

        public double? CurrentDilutionFactor
        {
            get { return CurrentMethod?.dilutionFactor; }
            set { CurrentMethod.dilutionFactor = value; NotifyPropertyChanged(nameof(CurrentDilutionFactor)); }
        }

        /// <summary>
        /// Makes the active method with this Id, with its colony classes, the current one.
        /// </summary>
        public void SetCurrentMethodById(int id)
        {
            Load(new MethodFiller_Storage(id));
        }

        public void SetCurrentMethodByName(string name)
        {
            Load(new MethodFiller_Storage(Storage, name));
        }

        void Load(MethodFiller_Storage filler)
        {
            Method method = filler.fillMethod(Storage);
            if (method == null)
                return;
            method.colonyClassSettings = filler.fillColonies(method, Storage) ?? new ColonyClassSettings { Colonies = new List<Colony>() };
            CurrentMethod = method;
            CurrentColony = method.colonyClassSettings.Colonies.Count > 0 ? method.colonyClassSettings.Colonies[0] : null;
            NotifyPropertyChanged(nameof(CurrentMethodColonies));
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
