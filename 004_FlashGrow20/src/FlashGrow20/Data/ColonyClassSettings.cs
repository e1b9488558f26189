/*
 * Holds the list of Colony settings used by the GUI, gives indexed access to it, and serialises it
 * as a JSON-style array built from each colony's own ToString output. Only replacing the whole
 * list raises PropertyChanged; adding, removing or editing entries does not, though each Colony
 * still raises its own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.ComponentModel;
using System.Reflection;
using System.Data.SQLite;



using System.Runtime.Serialization.Json;


namespace FlashGrow20.Data
{
    // Class used by the GUI to manage a collection of counting settings
    public class ColonyClassSettings : INotifyPropertyChanged
    {
        // Settings change notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as an empty list rather than null, so the indexer and ToString work before
        /// Colonies is ever assigned.
        /// </summary>
        private List<Colony> _colonies = new List<Colony>(); // Collection of DB colonys class

        //-------------------------------------------------------------------------
        public Colony this[int i] // Indexer declaration 
        {
            // Read-only pass-through to the list; an index outside 0..Count-1 makes List throw
            // ArgumentOutOfRangeException.
            get { return Colonies[i]; }
        }

        //-------------------------------------------------------------------------
        // Getter and setter for colonys list
        public List<Colony> Colonies
        {
            get { return _colonies; }
            set
            {
                _colonies = value;
                // Inside the setter the current method is named "set_Colonies", so removing "set_"
                // yields "Colonies", the same name CallerMemberName would supply.
                NotifyPropertyChanged(MethodBase.GetCurrentMethod().Name.Replace("set_", ""));
            }
        }

        //-------------------------------------------------------------------------
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        //-------------------------------------------------------------------------
        // Format colonys list into a JASON string
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            int Cnt = 0;

            SB.Append("[\r\n");
            foreach (Colony col in Colonies)
            {
                // Cnt places a comma and line break before every element except the first. Two
                // colonies give "[\r\n{...},\r\n{...}\r\n]", and an empty list gives "[\r\n\r\n]".
                if (Cnt > 0)
                    SB.Append(",\r\n");
                SB.Append(col.ToString());
                Cnt++;
            }
            SB.Append("\r\n]");

            return SB.ToString();
        }
    }
}
