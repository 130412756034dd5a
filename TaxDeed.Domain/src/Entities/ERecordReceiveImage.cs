/*
 * Holds one received image as raw bytes with its sequence number.
 */
namespace TaxDeed.Domain.Entities
{
	public class ERecordReceiveImage 
	{
        public ERecordReceiveImage(){
        }

        public long ImageSequence  { get; set;}

        public byte[] ImageBytes  { get; set;}
    }
}
