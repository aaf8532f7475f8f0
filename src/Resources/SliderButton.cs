/*
 * A ToggleButton subtype with no members of its own, adding no behaviour.
 */
using System.Windows.Controls.Primitives;

namespace LT8277.Resources
{
    public class SliderButton : ToggleButton
    {
    }
}
