/*
 * Declares an indexer that reads and writes an object by integer and property name.
 */
using System.Windows.Forms;

namespace PRESENTATION
{
    public interface IKnotChoosing
    {
        object this[int i, string prop] { get; set; }
    }
}
