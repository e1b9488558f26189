/*
 * Holds a name and an IStorage reference; the constructor sets only the name.
 */
using System.Windows.Forms;

namespace FlashGrow20.Data
{
    public class ImagesData
    {
        public string name;
        public IStorage storage { get; set; }
        public ImagesData(string name)
        {
            this.name = name;
        }
    } 
}
