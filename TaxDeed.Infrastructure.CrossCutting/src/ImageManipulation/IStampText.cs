/*
 * Contract for adding or removing a text stamp on image bytes and for rewriting tags, each driven
 * by string settings and returning the resulting bytes.
 */
using System.Collections.Generic;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    public interface IStampText
    {
        byte[] Stamp(byte[] image, SortedList<string, string> settings);
        byte[] RemoveStamp(byte[] image, SortedList<string, string> settings);

        byte[] ModifyTags(byte[] image, SortedList<string, string> settings, GeorgiaTiffTags tags);
    }
}
