/*
 * Declares an event handler delegate and an argument type holding a value's old and new states as
 * objects.
 */
namespace Ralvanex.Controls
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

    public class ValueChangedEventArgs
    {
        public object OldValue { get; set; }

        public object NewValue { get; set; }

        public ValueChangedEventArgs()
        {

        }
    }
}
