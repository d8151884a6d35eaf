/*
 * A plain Button subclass that adds no members of its own.
 */
using System.Windows.Controls;

namespace ValvoNia.Common
{
    public class ImageButton : Button
    {
    }
}
