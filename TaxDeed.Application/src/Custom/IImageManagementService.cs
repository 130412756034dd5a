/*
 * Declares image and document-file operations. These cover reading and replacing image bytes,
 * saving a case's or a document's images, and rendering PDFs or multi-page TIFFs. They also cover
 * reading and writing files and adding or removing endorsement stamps. Most operations come in
 * pairs: one for the DocumentImage or Document entity and one for the IImage or IImages
 * abstraction from the imaging utilities.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;

namespace TaxDeed.Application.Custom
{
	public interface IImageManagementService
	{
		byte[] GetImage(DocumentImage image);
		byte[] GetImage(IImage image);
		void SaveDocumentImages(Case caseItem);
		void SaveDocumentImages(Document doc, string caseNumber);
		void UpdateImage(DocumentImage docImage, byte[] bytes);
		/// <summary>
		/// Each UpdateImage target can be given either raw bytes or a file string.
		/// </summary>
		void UpdateImage(DocumentImage docImage, string file);
		void UpdateImage(IImage docImage, byte[] bytes);
		void UpdateImage(IImage docImage, string file);
		void Init(long loggedinUserId, string serviceEndPoint);
		byte[] GetPDFForWeb(Document doc, long webUser = 0);
		byte[] GetPDF(IImages doc, ImageType imgtype);
		byte[] GetPDF(Document doc, ImageType imgtype);
		byte[] GetNonHiddenPDF(Document doc, ImageType imgtype);
		byte[] GetMultiPageTiff(IImages doc, ImageType imgtype);
		byte[] GetMultiPageTiff(Document doc, ImageType imgtype);
		byte[] GetFile(string file);

		void SaveFile(string share, string file, byte[] ba);
		/// <summary>
		/// imageSequence defaults to -1 in both stamp methods, and both return a Document.
		/// </summary>
		Document StampDocumentImage(Case tcase, Document doc, int imageSequence = -1);
		Document RemoveStampDocumentImage(Case tcase, Document doc, int imageSequence = -1);

		EndorsementStamp GetClerkStamp(Case order, Document doc, DocumentImage docimg, EndorsementStampType type, Receipt receipt, ReceiptPayment payment, bool floating = false);
	}
}
