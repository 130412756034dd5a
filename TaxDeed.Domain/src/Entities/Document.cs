/*
 * Models a recorded document whose pages are DocumentImage rows, all kept in the single
 * DocumentImages collection. Within it, a "normal" page and its optional "original" copy share one
 * ImageSequence. Read-only views such as NormalImages, OriginalImageSet and the position and count
 * helpers query that collection. The insert, remove, move and renumber methods shift the sequences
 * of both row types together so each original stays next to its page. Property setters go through
 * OnPropertyChanged, which sets Dirty and raises PropertyChanged, and several structural methods
 * report under the name DocumentState. Reflection helpers read and write properties by name, and
 * the document round-trips through its DTO or XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.Entities
{
	public class Document : IImages, INotifyPropertyChanged, ICoreLib
	{
		private long _id;
		private long? _caseId;
		private string _description;
		private long _createByUserId;
		private DateTime _createDate;
		private long? _modifyByUserId;
		private DateTime? _modifyDate;
		private long? _documentTypeId;
		private int? _sequence;
		private long? _eRecordId;
		private string _eRecordStatus;
		private int? _redactStatus;
		private string _redactKey;
		private long? _redactId;
		/// <summary>
		/// Backs Dirty. OnPropertyChanged sets it to true, and the Dirty setter itself raises no
		/// event.
		/// </summary>
		private bool _dirty;


		public virtual Case Case { get; set; }
		public virtual ICollection<DocumentImage> DocumentImages { get; set; }

		/// <summary>
		/// Returns a list snapshot of every row of either type, in collection order.
		/// </summary>
		public IEnumerable<IImage> Images => DocumentImages.ToList();

		/// <summary>
		/// Type matching trims and lower-cases, so a null or " Normal " type is handled. Rows with
		/// a null sequence sort as 0.
		/// </summary>
		public IEnumerable<IImage> NormalImages => DocumentImages
				.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == "normal")
				.OrderBy(t => t.ImageSequence.GetValueOrDefault())
				.ToList();

		public IEnumerable<IImage> OriginalImages => DocumentImages
				.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == "original")
				.OrderBy(t => t.ImageSequence.GetValueOrDefault())
				.ToList();

		/// <summary>
		/// Builds the page list with originals swapped in. For each original row that has a normal
		/// row at the same sequence, the normal is removed from the working list and the original
		/// is added in its place. Originals with no matching normal are dropped. For example,
		/// normals 1,2,3 plus an original at 2 give normal 1, original 2, normal 3.
		/// </summary>
		public IEnumerable<IImage> OriginalImageSet
		{
			get
			{
				var _normals = NormalImages.ToList();
				var _originals = OriginalImages.ToList();
				var _imgsequence = -1;

				IImage _normal_img = null;
				IImage _original_img = null;

				// Walking backwards lets the loop remove entries from _originals without skipping
				// any.
				for (int i = _originals.Count - 1; i >= 0; i--)
				{
					_normal_img = _originals[i];

					_imgsequence = _normal_img.ImageSequence ?? 0;

					_original_img = _normals.Where(x => x.ImageSequence == _imgsequence).FirstOrDefault();

					if (_original_img != null)
					{
						_normals.Remove(_original_img);
						_originals.Remove(_normal_img);
						_normals.Add(_normal_img);
					}
				}

				_originals.Clear();
				_originals = null;

				// The swapped-in originals were appended at the end, so the list is re-sorted by
				// sequence.
				return _normals.OrderBy(x => x.ImageSequence).ToList();
			}
			set
			{
				// Needed for serializer
			}
		}


		public IEnumerable<IImage> GetImageSet(ImageType imgtype)
		{
			// Any value other than ImageType.Normal yields the original-substituted set.
			return imgtype == ImageType.Normal ? NormalImages : OriginalImageSet;
		}

		public string SelectedDescription
		{
			get
			{
				// Any single Selected row of either type adds the suffix.
				if (DocumentImages.Any(t => t.Selected)) return $"{Description} -->> [LINKED TO CHECK REQUEST]";
				return Description;
			}
		}

		public string LastPageNumber
		{
			get
			{
				// NormalImages is rebuilt on each access, so this property filters and sorts the
				// collection up to three times.
				if (NormalImages == null || NormalImages.Count() == 0) return "";

				var _di = NormalImages.LastOrDefault() as DocumentImage;
				// A last page with Id 0 gives an empty string instead of its PageNumber.
				if (_di == null || _di.Id == 0) return "";

				return _di.PageNumber;
			}
		}

		/// <summary>
		/// Returns the 1-based position of page seq among the non-deleted rows of the given type.
		/// Deleted rows are skipped entirely, and the walk stops at the first non-deleted row of
		/// any type with that sequence. The type comparison trims but does not fold case. Example:
		/// normal rows 1, 2 (deleted), 3 and seq 3 give 2.
		/// </summary>
		public int GetImagePositionAccountingForDeletedPages(DocumentImageType type, int seq)
		{
			int _pos = 0;
			foreach (var _img in DocumentImages.OrderBy(t => t.ImageSequence.GetValueOrDefault()))
			{
				if (_img.Deleted.GetValueOrDefault() == false)
				{
					if (_img.ImageType.NullSafeTrim() == type.ToString())
						_pos += 1;
					if (_img.ImageSequence.GetValueOrDefault() == seq)
						break;
				}
			}

			return _pos;
		}

		/// <summary>
		/// Counts rows whose trimmed ImageType equals the enum name exactly. With skipDeletes, rows
		/// with Deleted true are left out, while a null Deleted still counts.
		/// </summary>
		public int DocumentImagesCount(DocumentImageType type, bool skipDeletes = false)
		{
			int _count = 0;
			foreach (var _img in DocumentImages)
			{
				if (skipDeletes)
				{
					if (_img.Deleted.GetValueOrDefault() == true)
						continue;
				}

				if (_img.ImageType.NullSafeTrim() == type.ToString())
					_count += 1;
			}

			return _count;
		}


		/// <summary>
		/// The first-page test wins, so a one-page document gets FirstPage. With pageCount 3, pages
		/// 1, 2 and 3 give FirstPage, MiddlePage and LastPage.
		/// </summary>
		public static EndorsementStampType GetStampType(int pageCount, int page)
		{
			if (page == 1)
				return EndorsementStampType.FirstPage;
			else if (page == pageCount)
				return EndorsementStampType.LastPage;
			else
				return EndorsementStampType.MiddlePage;
		}

		/// <summary>
		/// Renumbers normal pages to 1..n in their current order, with ties broken by Id. Each
		/// original that sat at a page's old sequence moves with it. Example: normals at 1, 3, 4
		/// with an original at 3 become 1, 2, 3, and the original becomes 2.
		/// </summary>
		public void CheckandFixSequenceNumbers()
		{
			int _seq = 0;
			var _dirty = false;

			foreach (var _di in DocumentImages
				.Where(t => (t.ImageType ?? "").NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower())
				.OrderBy(t => t.ImageSequence.GetValueOrDefault())
				.ThenBy(t => t.Id))
			{
				_seq += 1;

				if (_di.ImageSequence.GetValueOrDefault() != _seq)
				{
					_dirty = true;
					var _or = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _di.ImageSequence.GetValueOrDefault()).FirstOrDefault();

					_di.ImageSequence = _seq;
					if (_or != null)
						_or.ImageSequence = _seq;
				}



			}

			// DocumentState is raised only when at least one sequence changed.
			if (_dirty == true)
				OnDocumentStateChange();
		}



		/// <summary>
		/// Keeps only the text after the first colon, trimmed, then replaces the reserved
		/// characters with underscores. Any other invalid file name or path characters are removed.
		/// Example: "Tax Deed: Lot 4/5" becomes "Lot 4_5".
		/// </summary>
		public string SimpleFileSafeDescription
		{
			get
			{
				String _safeDescription = Description;

				if (_safeDescription.Contains(":"))
				{
					_safeDescription += "  ";
					_safeDescription = _safeDescription.Substring(_safeDescription.IndexOf(":") + 1).NullSafeTrim();
				}

				_safeDescription = _safeDescription.Replace("\\", "_")
						.Replace("/", "_")
						.Replace(":", "_")
						.Replace("*", "_")
						.Replace("?", "_")
						.Replace("<", "_")
						.Replace(">", "_")
						.Replace("|", "_")
						.Replace("\"", "_");

				foreach (char c in Path.GetInvalidFileNameChars())
					_safeDescription = _safeDescription.Replace(c.ToString(), "");

				foreach (char c in Path.GetInvalidPathChars())
					_safeDescription = _safeDescription.Replace(c.ToString(), "");


				return _safeDescription;
			}
		}

		/// <summary>
		/// Drops the time part of CreateDate.
		/// </summary>
		public DateTime DocumentDate { get { return this.CreateDate.Date; } }

		/// <summary>
		/// Unlike the DataMember properties, this one neither raises PropertyChanged nor sets
		/// Dirty.
		/// </summary>
		public bool RequiresRedaction { get; set; }

		public bool HasOriginalImage(int imageSequence)
		{
			var _img = DocumentImages.Where(x => x.ImageSequence == imageSequence && x.ImageType.NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower()).FirstOrDefault();
			return _img != null;
		}

		/// <summary>
		/// Finds the row at the same sequence whose type differs case-insensitively: the original
		/// for a normal page, or the reverse. A null sequence is treated as 0 on both sides.
		/// </summary>
		public IImage GetOppositeImage(IImage img)
		{
			return DocumentImages.Where(t => (t.ImageSequence.GetValueOrDefault() == img.ImageSequence.GetValueOrDefault() && ( t.ImageType ?? "" ).NullSafeTrimToLower() != (img.ImageType ?? "").NullSafeTrimToLower())).FirstOrDefault();
		}

		public bool HasImages
		{
			get
			{
				return DocumentImages.Count > 0;
			}
		}

		/// <summary>
		/// True when at least one row is not marked HideFromWeb; a null flag counts as visible.
		/// </summary>
		public bool HasViewableImages
		{
			get
			{
				if (!HasImages)
					return false;


				foreach (var _img in DocumentImages)
				{
					if (!_img.HideFromWeb.GetValueOrDefault(false))
						return true;
				}

				return false;
			}
		}


		/// <summary>
		/// Looks up this document's type in the given list. It returns false when the list is null
		/// or empty, the document has no type id, or no match is found.
		/// </summary>
		public bool DocTypeHidden(List<DocumentType> doctypes)
		{
			if (doctypes == null || doctypes.Count == 0 || this.DocumentTypeId.GetValueOrDefault() == 0)
				return false;

			DocumentType _dt = doctypes.Where(t => t.Id == this.DocumentTypeId.GetValueOrDefault()).FirstOrDefault();
			if (_dt == null || _dt.Id == 0)
				return false;

			return _dt.HideFromWeb.GetValueOrDefault();
		}


		/// <summary>
		/// True as soon as any single row is hidden, so this and HasViewableImages can both be
		/// true.
		/// </summary>
		public bool HiddenFromWeb
		{
			get
			{
				foreach (var _img in DocumentImages)
				{
					if (_img.HideFromWeb.GetValueOrDefault(false))
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// The new row starts with IsImageDirty set and no bytes. It is added to the collection and
		/// DocumentState is raised.
		/// </summary>
		public IImage CreateNewImage()
		{
			TraceLogging.LogInfo("Document.CreateNewImage");
			DocumentImage _di = new DocumentImage();
			_di.IsImageDirty = true;
			// The new page goes at the end of the normal pages.
			_di.ImageSequence = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower()).Count() + 1;
			_di.ImageType = "normal";
			_di.HideFromWeb = false;
			DocumentImages.Add(_di);
			OnDocumentStateChange();

			return _di;
		}

		/// <summary>
		/// Inserts a page at the sequence of image, or just after it when behind is true; with no
		/// image it goes first. With imageToInsert, ID-free copies of it and of oppositeImgType are
		/// added instead of a blank page. Example: normals 1,2,3, inserting before page 2 creates a
		/// blank at 4, shifts 4→5, 3→4, 2→3, then sets the blank to 2.
		/// </summary>
		public IImage InsertNewImage(IImage image, IImage imageToInsert = null, IImage oppositeImgType = null, bool behind = false)
		{
			TraceLogging.LogInfo($"Document.InsertNewImage {image as DocumentImage}");
			var _di = default(DocumentImage);
			var _opp = default(DocumentImage);

			if (imageToInsert == null)
				_di = CreateNewImage() as DocumentImage;
			else
			{
				_di = (imageToInsert as DocumentImage).CopyWithoutIDs();
				DocumentImages.Add(_di);
				OnDocumentStateChange();

				if (oppositeImgType != null)
				{
					_opp = (oppositeImgType as DocumentImage).CopyWithoutIDs();
					DocumentImages.Add(_opp);
					OnDocumentStateChange();
				}
			}

			var _img = image as DocumentImage;

			int _seqDest = 1;
			if (_img != null)
				_seqDest = _img.ImageSequence.GetValueOrDefault(0) + (behind == true ? 1 : 0);

			// Going from the highest sequence down, every row at or above the target, of either
			// type, is shifted up by one; the loop stops at the first row below. The new rows were
			// added with their copied sequences, so they can be shifted here too, before the lines
			// below set them.
			foreach (var _di2 in DocumentImages.OrderByDescending(t => t.ImageSequence.GetValueOrDefault(0)))
			{
				if (!(_di2.ImageSequence >= _seqDest))
					break;

				_di2.ImageSequence += 1;
			}

			_di.ImageSequence = _seqDest;
			if (_opp != null)
				_opp.ImageSequence = _seqDest;

			OnDocumentStateChange();
			return _di;
		}


		public void RemoveOriginalImage(IImage image)
		{
			// Removes the original row at this page's sequence, leaving the normal page and all
			// other sequences unchanged.
			var _img = image as DocumentImage;

			var _seq = _img.ImageSequence.GetValueOrDefault(0);

			var _OImg = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq).FirstOrDefault();

			if (_img != null)
				DocumentImages.Remove(_OImg);
		}


		/// <summary>
		/// Removes the page and its original at the same sequence, then closes the gap. Every row
		/// with a higher sequence drops by one, walking down from the top until the first row at or
		/// below the removed sequence. A page with sequence 0 is removed without renumbering or
		/// raising DocumentState.
		/// </summary>
		public void RemoveImage(IImage image)
		{
			TraceLogging.LogInfo($"Document.RemoveImage {image as DocumentImage}");
			var _img = image as DocumentImage;

			var _seq = _img.ImageSequence.GetValueOrDefault(0);

			var _OImg = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq).FirstOrDefault();

			DocumentImages.Remove(_img);

			if (_img != null)
				DocumentImages.Remove(_OImg);


			if (_seq == 0)
				return;

			foreach (var _di2 in DocumentImages.OrderByDescending(t => t.ImageSequence.GetValueOrDefault(0)))
			{
				if (!(_di2.ImageSequence > _seq))
					break;

				_di2.ImageSequence -= 1;
			}

			OnDocumentStateChange();
		}

		public void RemoveAllImages()
		{
			TraceLogging.LogInfo($"Document.RemoveAllImages");
			DocumentImages.Clear();
			OnDocumentStateChange();
		}

		/// <summary>
		/// Swaps the page with the normal page one sequence higher, and each page's original moves
		/// with it. Example: page 2 goes to 3 and page 3 comes back to 2.
		/// </summary>
		public void MoveUp(IImage image)
		{

			TraceLogging.LogInfo($"Document.MoveUp {image as DocumentImage}");
			var _img = image as DocumentImage;

			var _seq = _img.ImageSequence.GetValueOrDefault(0);
			var _img2 = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq + 1).FirstOrDefault();
			var _oimg = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq).FirstOrDefault();
			var _oimg2 = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq + 1).FirstOrDefault();

			_img.ImageSequence += 1;
			_img2.ImageSequence -= 1;

			if (_oimg != null)
				_oimg.ImageSequence += 1;

			if (_oimg2 != null)
				_oimg2.ImageSequence -= 1;

		}

		/// <summary>
		/// Swaps the page with the normal page one sequence lower, carrying both originals.
		/// Example: page 3 goes to 2 and page 2 goes to 3.
		/// </summary>
		public void MoveDown(IImage image)
		{
			TraceLogging.LogInfo($"Document.MoveDown {image as DocumentImage}");
			var _img = image as DocumentImage;

			var _seq = _img.ImageSequence.GetValueOrDefault(0);
			var _img2 = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq - 1).FirstOrDefault();
			var _oimg = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq).FirstOrDefault();
			var _oimg2 = DocumentImages.Where(t => ( t.ImageType ?? "" ).NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault(0) == _seq - 1).FirstOrDefault();

			_img.ImageSequence -= 1;
			_img2.ImageSequence += 1;

			if (_oimg != null)
				_oimg.ImageSequence -= 1;

			if (_oimg2 != null)
				_oimg2.ImageSequence += 1;
		}


		public void RaisePropertyChanged(string propName)
		{
			OnPropertyChanged(propName);
		}

		/// <summary>
		/// Reports structural changes under the computed DocumentState name. Because it goes
		/// through OnPropertyChanged, it also sets Dirty.
		/// </summary>
		public void OnDocumentStateChange()
		{
			RaisePropertyChanged("DocumentState");
		}


		/// <summary>
		/// Derived on each read from the image count, ERecordId and ERecordStatus. Any status text
		/// outside the four listed, once upper-cased, gives 6.
		/// </summary>
		public int DocumentState
		{
			get
			{
				if (DocumentImages.Count == 0) return 0; // Not Scanned
				if (this.ERecordId.GetValueOrDefault() == 0) return 1; // Scanned

				switch (StringExtensions.CompareValue(this.ERecordStatus).ToUpper())
				{
					case "SUBMITTED": return 2; // eRecord Submitted
					case "RECORDED": return 3; // eRecord Accepted
					case "ERROR": return 4; // eRecord Error
					case "PENDING": return 5; // eRecord Pending
					default: return 6;
				}
			}
		}


		/// <summary>
		/// OriginalImages returns a list snapshot, so RestoreOriginalImage can remove rows from
		/// DocumentImages while this loop runs.
		/// </summary>
		public void RestoreAllOriginalImages(object props)
		{
			foreach (var _img in this.OriginalImages)
				RestoreOriginalImage(_img.ImageSequence.GetValueOrDefault(), props);
		}


		/// <summary>
		/// Copies the original bytes back into the normal page, clears its Redacted flag, drops the
		/// original row and resets the document's RedactStatus to 0. Nothing changes unless both
		/// rows exist.
		/// </summary>
		public void RestoreOriginalImage(int imageSequence, object props)
		{
			var _docimg_normal = DocumentImages.Where(x => x.ImageSequence == imageSequence && x.ImageType.NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower()).FirstOrDefault();
			var _docimg_original = DocumentImages.Where(x => x.ImageSequence == imageSequence && x.ImageType.NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower()).FirstOrDefault();

			TraceLogging.LogInfo($"RestoreOriginalImage - normal", this, _docimg_normal);
			TraceLogging.LogInfo($"RestoreOriginalImage - original ", this, _docimg_original);

			if (_docimg_normal != null && _docimg_original != null)
			{
				_docimg_normal.SetImageBytes(_docimg_original.TempImageBytes, props);
				_docimg_normal.Redacted = false;

				DocumentImages.Remove(_docimg_original);

				// Only a change away from a non-zero status is logged, but the status is set to 0
				// either way.
				if (this.RedactStatus.GetValueOrDefault() != NORMALWILLNEEDREDACTION)
				{
					TraceLogging.LogInfo("%%%%%%%%%%% Redaction Reset", this, _docimg_normal);
				}
				this.RedactStatus = NORMALWILLNEEDREDACTION;
			}
		}

		/// <summary>
		/// Finds the normal page at imageSequence and passes newbytes to the overload below;
		/// original is not read here. props is converted with "as", so any other type arrives as
		/// null.
		/// </summary>
		public void AddOriginalImageIfNecassry(byte[] original, byte[] newbytes, int imageSequence, object props)
		{
			DocumentImage _di = DocumentImages.Where(x => x.ImageType.NullSafeTrimToLower() == ImageType.Normal.ToString().NullSafeTrimToLower() && x.ImageSequence == imageSequence).FirstOrDefault();
			if (_di != null)
			{
				AddOriginalImageIfNecassry(newbytes, _di, props as DocumentImageSaveProps);
			}
		}

		/// <summary>
		/// Saves the page's current bytes as an original before newbytes replace them. An original
		/// that already exists is kept as is, so repeated edits keep the earliest bytes. Returns
		/// the original row, or null when no page is given.
		/// </summary>
		public DocumentImage AddOriginalImageIfNecassry(byte[] newbytes, DocumentImage docimg_normal, DocumentImageSaveProps props)
		{
			TraceLogging.LogInfo("AddOriginalImageIfNecassry", this, docimg_normal);
			if (docimg_normal == null)
				return null;

			var _docimg_orig = DocumentImages.Where(x => x.ImageType.NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && x.ImageSequence == docimg_normal.ImageSequence).FirstOrDefault();

			if (_docimg_orig == null)
			{
				_docimg_orig = new DocumentImage();

				_docimg_orig.DocumentId = docimg_normal.DocumentId;
				_docimg_orig.ImageType = ImageType.Original.ToString().ToLower();

				_docimg_orig.ImageSequence = docimg_normal.ImageSequence;
				_docimg_orig.ImageExtension = docimg_normal.ImageExtension;


				// The copy must come before the new bytes are written to the normal page, or the original
				// would hold the changed image.
				_docimg_orig.SetImageBytes(docimg_normal.TempImageBytes, props);

				_docimg_orig.Security = docimg_normal.Security;

				_docimg_orig.Redacted = docimg_normal.Redacted;
				_docimg_orig.Endorsed = docimg_normal.Endorsed;

				_docimg_orig.BookType = docimg_normal.BookType;
				_docimg_orig.BookNumber = docimg_normal.BookNumber;
				_docimg_orig.PageNumber = docimg_normal.PageNumber;
				_docimg_orig.ClerkFileNumber = docimg_normal.ClerkFileNumber;
				_docimg_orig.HasSignature = docimg_normal.HasSignature;

				// The quality and rescan flags start cleared on the copy rather than copied from
				// the page.
				_docimg_orig.BadImageQuality = false;
				_docimg_orig.RescanImage = false;
				_docimg_orig.HideFromWeb = docimg_normal.HideFromWeb;

				_docimg_orig.ImageSequenceDisplay = docimg_normal.ImageSequenceDisplay;

				// Store Delete Flag 
				_docimg_orig.Deleted = docimg_normal.Deleted;

				// Add to the collection
				DocumentImages.Add(_docimg_orig);
			}

			// Save new bytes
			docimg_normal.SetImageBytes(newbytes, props);

			return _docimg_orig;
		}

		[DataMember]
		public long Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}

		[DataMember]
		public long? CaseId
		{
			get
			{
				return _caseId;
			}
			set
			{
				_caseId = value;
				OnPropertyChanged("CaseId");
			}
		}

		[DataMember]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}

		[DataMember]
		public long CreateByUserId
		{
			get
			{
				return _createByUserId;
			}
			set
			{
				_createByUserId = value;
				OnPropertyChanged("CreateByUserId");
			}
		}

		[DataMember]
		public DateTime CreateDate
		{
			get
			{
				return _createDate;
			}
			set
			{
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}

		[DataMember]
		public long? ModifyByUserId
		{
			get
			{
				return _modifyByUserId;
			}
			set
			{
				_modifyByUserId = value;
				OnPropertyChanged("ModifyByUserId");
			}
		}

		[DataMember]
		public DateTime? ModifyDate
		{
			get
			{
				return _modifyDate;
			}
			set
			{
				_modifyDate = value;
				OnPropertyChanged("ModifyDate");
			}
		}

		[DataMember]
		public long? DocumentTypeId
		{
			get
			{
				return _documentTypeId;
			}
			set
			{
				_documentTypeId = value;
				OnPropertyChanged("DocumentTypeId");
			}
		}

		[DataMember]
		public int? Sequence
		{
			get
			{
				return _sequence;
			}
			set
			{
				_sequence = value;
				OnPropertyChanged("Sequence");
			}
		}

		[DataMember]
		public long? ERecordId
		{
			get
			{
				return _eRecordId;
			}
			set
			{
				_eRecordId = value;
				OnPropertyChanged("ERecordId");
			}
		}

		[DataMember]
		public string ERecordStatus
		{
			get
			{
				return _eRecordStatus;
			}
			set
			{
				_eRecordStatus = value;
				OnPropertyChanged("ERecordStatus");
			}
		}

		// RedactStatus values of the redaction workflow.
		public const int NORMALWILLNEEDREDACTION = 0;
		public const int WAITINGTOBECHECKEDIFREDACTED = 1;
		public const int READYTOBESENT = 2;
		public const int READYTOBESENTREDACTIONREVIEWED = 2;

		[DataMember]
		public int? RedactStatus
		{
			get
			{
				return _redactStatus;
			}
			set
			{
				_redactStatus = value;
				OnPropertyChanged("RedactStatus");
			}
		}

		[DataMember]
		public string RedactKey
		{
			get
			{
				return _redactKey;
			}
			set
			{
				_redactKey = value;
				OnPropertyChanged("RedactKey");
			}
		}

		[DataMember]
		public long? RedactId
		{
			get
			{
				return _redactId;
			}
			set
			{
				_redactId = value;
				OnPropertyChanged("RedactId");
			}
		}

		public bool Dirty
		{
			get
			{
				return _dirty;
			}
			set
			{
				_dirty = value;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every DataMember setter and DocumentState change passes through here, so any of them
		/// marks the document dirty.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			Dirty = true;

			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}


		// These Set Props are here to allow synch between client and server after 
		// a case file is saved during XML Processing

		public Guid InstanceID { get; set; }
		public bool DontResetDBSynch { get; set; }
		/// <summary>
		/// Holds the snapshot taken by UpdateDBCopy.
		/// </summary>
		public Document DBSynch { get; set; }

		public void UpdateDBCopy()
		{
			DBSynch = Copy();
		}

		/// <summary>
		/// Reads a public property by name through reflection. It returns an empty string for
		/// unknown names, indexers, null values or any exception.
		/// </summary>
		public string GetPropByName(string name)
		{
			try
			{
				PropertyInfo _pi = this.GetType().GetProperty(name);

				if (_pi == null)
					return String.Empty;

				ParameterInfo[] _ps = _pi.GetIndexParameters();
				if (_ps != null && _ps.Count() > 0)
					return String.Empty;

				object _oval = _pi.GetValue(this, null);
				if (_oval == null)
					return String.Empty;

				return _oval.ToString();
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Same lookup as GetPropByName, but it formats the value as month/day/year with 24-hour
		/// time and milliseconds. A value that is not a DateTime fails the cast and yields an empty
		/// string.
		/// </summary>
		public string GetDatePropByName(string name)
		{
			try
			{
				PropertyInfo _pi = this.GetType().GetProperty(name);

				if (_pi == null)
					return String.Empty;

				ParameterInfo[] _ps = _pi.GetIndexParameters();
				if (_ps != null && _ps.Count() > 0)
					return String.Empty;

				object _oval = _pi.GetValue(this, null);
				if (_oval == null)
					return String.Empty;

				DateTime _dt = (DateTime)_oval;

				return _dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Writes through the property's setter, so change notification and Dirty apply. Unknown
		/// names, indexers and values of the wrong type are ignored silently.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
			try
			{
				PropertyInfo _pi = this.GetType().GetProperty(name);

				if (_pi == null)
					return;

				ParameterInfo[] _ps = _pi.GetIndexParameters();
				if (_ps != null && _ps.Count() > 0)
					return;

				_pi.SetValue(this, value);
			}
			catch
			{

			}
		}


		/// <summary>
		/// Round-trips this document through DocumentDTO to build the returned Document.
		/// </summary>
		public Document Copy()
		{
			DocumentDTO _dto = DocumentDTO.GetDTOFromDomainEntity(this);
			return DocumentDTO.GetDomainEntityFromDTO(_dto);
		}

		public Document()
		{
			// Each instance gets a new InstanceID. DocumentImages starts as an empty
			// ObservableCollection, which the image members rely on.
			InstanceID = Guid.NewGuid();
			DocumentImages = new ObservableCollection<DocumentImage>();
		}
		public string ToXML()
		{
			// Serializes with the runtime type, so a derived instance is written as that type.
			return Serializer.SerializeResponse(this, this.GetType());
		}
		public void SaveToXML(string file)
		{
			string _xml = ToXML();

			// The XML is written to a temp file first and then moved, so the target never holds
			// half a write. Replaces the target if it already exists.
			var tmp = Path.GetTempFileName();
			File.WriteAllText(tmp, _xml);
			// File.Move throws if the destination exists, hence the delete. File.Delete does
			// nothing for a missing file, so a first save also works.
			File.Delete(file);
			File.Move(tmp, file);
			File.Delete(tmp);
		}
		public static Document LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<Document>(xml);
		}

		/// <summary>
		/// Reads the whole file as text and deserializes it the same way as LoadXML.
		/// </summary>
		public static Document LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<Document>(File.ReadAllText(file));
		}
	}
}
