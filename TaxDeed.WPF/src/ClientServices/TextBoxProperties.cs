/*
 * Remembers the last box name and text length. IsLengthGettingShorter reports a drop for the same
 * name, then records the new values.
 */
namespace TaxDeed.WPF.ClientServices
{
    public class TextBoxProperties
    {
        public string Name { get; set; }
        public int Length { get; set; }

        public bool IsLengthGettingShorter(string name, int length)
        {
            var isGettingShorter = name == Name && length < Length;

            Name = name;
            Length = length;
            return isGettingShorter;
        }
    }
}
