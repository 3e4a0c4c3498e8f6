namespace Meldator.NeoRetroBox
{
    /// <summary>
    /// Records the largest value a field is expected to hold once serialized; nothing
    /// enforces it.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class MaxSerializedValueAttribute : System.Attribute
    {
        public int value;

        public MaxSerializedValueAttribute (int value)
        {
            this.value = value;
        }
    }
}
