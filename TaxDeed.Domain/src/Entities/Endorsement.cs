/*
 * An endorsement definition holds text to stamp on document images, along with placement, font,
 * color and layout options. CreateNew supplies its defaults, and the placeholder checks tell
 * whether the text needs page numbering. It follows the same entity pattern as DocumentType: each
 * persisted setter raises PropertyChanged and sets Dirty, the by-name reflection helpers swallow
 * errors, XML round-trips go through Serializer, and Copy, CopyWithoutIDs and UpdateDBCopy rely on
 * EndorsementDTO.
 */
using System;
using System.Linq;
using System.Reflection;

using System.ComponentModel;
using System.Runtime.Serialization;

using TaxDeed.Domain.DTOs;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities{

    public class Endorsement : INotifyPropertyChanged, ICoreLib
    {

		public override string ToString()
		{
			// Returns Code alone, which is null on an instance that was never populated; CreateNew
			// sets it to an empty string.
			return Code;
		}

		/// <summary>
		/// Fills the text and layout fields with the same fallbacks that EndorsementStamp.GetStamp
		/// applies to null values, so a new endorsement stamps the same way whether or not these
		/// values are saved. Id, SequenceNumber, ImageFile, HorzTextOffset and IsBarcode keep their
		/// type defaults. Because every assignment runs a setter, the result starts with Dirty set.
		/// </summary>
		public static Endorsement CreateNew()
		{
			var end = new Endorsement();
			end.Code = "";
			end.EndorsementText = "";
			// Zero coordinates put the stamp at the image's top left corner, since stamp locations
			// are measured from there.
			end.XLoc = 0;
			end.YLoc = 0;
			end.FontSize = 10;
			end.FontName = "Times New Roman";
			end.TextColor = "Black";
			end.AnnotationTextDirection = "LEFT_TO_RIGHT";
			end.AddWhiteSpace = true;
			end.PreserveOriginalImageDimensions = true;
			end.PageSideToApplyAnnotation = "TOP";
			end.IsHtml = false;
			return end;
		}

		/// <summary>
		/// Matching ignores case because the text is lowered first, so {PageSequence} and
		/// {PAGESEQUENCE} both count. EndorsementText must not be null here or in the other
		/// placeholder checks, since ToLower is called on it directly.
		/// </summary>
		public bool ContainsPageSequence
		{
			get
			{
				return EndorsementText.ToLower().Contains("{pagesequence}");
			}
		}

		public bool ContainsPageCount
		{
			get
			{
				return EndorsementText.ToLower().Contains("{pagecount}");
			}
		}

		/// <summary>
		/// True exactly when ContainsPageSequence or ContainsPageCount is true; the text is lowered
		/// once for each test.
		/// </summary>
		public bool ContainsSequenceInfo
		{
			get
			{
				return EndorsementText.ToLower().Contains("{pagesequence}") ||
					   EndorsementText.ToLower().Contains("{pagecount}");
			}
		}

		/// <summary>
		/// Matches only the exact token. For 'Page {PageSequence} of {PageCount}' this is false,
		/// because neither token has a closing brace straight after 'page', while
		/// ContainsSequenceInfo is true.
		/// </summary>
		public bool ContainsPage
		{
			get
			{
				return EndorsementText.ToLower().Contains("{page}");
			}
		}

		/// <summary>
		/// The copy gets Id 0 through its setter, which also marks the copy dirty; the source keeps
		/// its Id.
		/// </summary>
		public Endorsement CopyWithoutIDs()
		{
			Endorsement copy = Copy();
			copy.Id = 0;
			return copy;
		}


		#region Save/Load Stuff


		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Unknown names, indexed properties, null values and any exception all come back as an
		/// empty string.
		/// </summary>
		public string GetPropByName(string name)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return string.Empty;

				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return string.Empty;
				var val = prop.GetValue(this, null);
				if (val == null) return string.Empty;
				return val.ToString();
			}
			catch
			{ }

			return string.Empty;
		}

		/// <summary>
		/// A non-null DateTime or DateTime? value unboxes and is formatted month-first with
		/// milliseconds. A property of any other type fails the cast, and the caught exception
		/// yields an empty string.
		/// </summary>
		public string GetDatePropByName(string name)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return string.Empty;

				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return string.Empty;
				var val = prop.GetValue(this, null);
				if (val == null) return string.Empty;

				var dt = (DateTime)val;
				return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{ }

			return string.Empty;
		}

		

		/// <summary>
		/// Goes through the property's setter, so success raises PropertyChanged and sets Dirty. A
		/// wrong value type, an unknown name or a read-only property leaves the object unchanged
		/// without any error.
		/// </summary>
		public void SetPropByName(string name, object value)
		{
			try
			{
				var prop = GetType().GetProperty(name);

				if (prop == null) return;

				var index = prop.GetIndexParameters();
				if (index != null && index.Count() > 0)
					return;

				prop.SetValue(this, value);
			}
			catch
			{ }

		}


		/// <summary>
		/// Round-trips through EndorsementDTO, so only what that conversion carries reaches the new
		/// instance.
		/// </summary>
		public Endorsement Copy()
		{
			var dto = TaxDeed.Domain.DTOs.EndorsementDTO.GetDTOFromDomainEntity(this);
			return TaxDeed.Domain.DTOs.EndorsementDTO.GetDomainEntityFromDTO(dto);
		}

				
		#endregion



				
		///Empty constructor
		public Endorsement()
		{
			// Each instance gets a fresh InstanceID, independent of Id, which is 0 until assigned.
			InstanceID = System.Guid.NewGuid();
		}
				
		
		private long _id;
		[DataMember]public long Id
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

		private string _code;
		[DataMember]public string Code
		{
			get
			{
				return _code;
			}

			set
			{
				_code = value;
				OnPropertyChanged("Code");
			}
		}

		private string _endorsementText;
		[DataMember]public string EndorsementText
		{
			get
			{
				return _endorsementText;
			}

			set
			{
				_endorsementText = value;
				OnPropertyChanged("EndorsementText");
			}
		}

		private long _createByUserId;
		[DataMember]public long CreateByUserId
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

		private DateTime _createDate;
		[DataMember]public DateTime CreateDate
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

		private long? _modifyByUserId;
		[DataMember]public long? ModifyByUserId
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

		private DateTime? _modifyDate;
		[DataMember]public DateTime? ModifyDate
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

		private int? _xLoc;
		[DataMember]public int? XLoc
		{
			get
			{
				return _xLoc;
			}

			set
			{
				_xLoc = value;
				OnPropertyChanged("XLoc");
			}
		}

		private int? _yLoc;
		[DataMember]public int? YLoc
		{
			get
			{
				return _yLoc;
			}

			set
			{
				_yLoc = value;
				OnPropertyChanged("YLoc");
			}
		}

		private int? _fontSize;
		[DataMember]public int? FontSize
		{
			get
			{
				return _fontSize;
			}

			set
			{
				_fontSize = value;
				OnPropertyChanged("FontSize");
			}
		}

		private string _fontName;
		[DataMember]public string FontName
		{
			get
			{
				return _fontName;
			}

			set
			{
				_fontName = value;
				OnPropertyChanged("FontName");
			}
		}

		private string _textColor;
		[DataMember]public string TextColor
		{
			get
			{
				return _textColor;
			}

			set
			{
				_textColor = value;
				OnPropertyChanged("TextColor");
			}
		}

		private string _annotationTextDirection;
		[DataMember]public string AnnotationTextDirection
		{
			get
			{
				return _annotationTextDirection;
			}

			set
			{
				_annotationTextDirection = value;
				OnPropertyChanged("AnnotationTextDirection");
			}
		}

		private bool? _addWhiteSpace;
		[DataMember]public bool? AddWhiteSpace
		{
			get
			{
				return _addWhiteSpace;
			}

			set
			{
				_addWhiteSpace = value;
				OnPropertyChanged("AddWhiteSpace");
			}
		}

		private bool? _preserveOriginalImageDimensions;
		[DataMember]public bool? PreserveOriginalImageDimensions
		{
			get
			{
				return _preserveOriginalImageDimensions;
			}

			set
			{
				_preserveOriginalImageDimensions = value;
				OnPropertyChanged("PreserveOriginalImageDimensions");
			}
		}

		private string _pageSideToApplyAnnotation;
		[DataMember]public string PageSideToApplyAnnotation
		{
			get
			{
				return _pageSideToApplyAnnotation;
			}

			set
			{
				_pageSideToApplyAnnotation = value;
				OnPropertyChanged("PageSideToApplyAnnotation");
			}
		}

		/// <summary>
		/// Unlike the other numeric layout settings this one is not nullable, so it reads 0 when
		/// never set.
		/// </summary>
		private int _sequenceNumber;
		[DataMember]public int SequenceNumber
		{
			get
			{
				return _sequenceNumber;
			}

			set
			{
				_sequenceNumber = value;
				OnPropertyChanged("SequenceNumber");
			}
		}

		private string _imageFile;
		[DataMember]public string ImageFile
		{
			get
			{
				return _imageFile;
			}

			set
			{
				_imageFile = value;
				OnPropertyChanged("ImageFile");
			}
		}

		private int? _horzTextOffset;
		[DataMember]public int? HorzTextOffset
		{
			get
			{
				return _horzTextOffset;
			}

			set
			{
				_horzTextOffset = value;
				OnPropertyChanged("HorzTextOffset");
			}
		}

		private bool? _isHtml;
		[DataMember]public bool? IsHtml
		{
			get
			{
				return _isHtml;
			}

			set
			{
				_isHtml = value;
				OnPropertyChanged("IsHtml");
			}
		}

		private bool? _isBarcode;
		[DataMember]public bool? IsBarcode
		{
			get
			{
				return _isBarcode;
			}

			set
			{
				_isBarcode = value;
				OnPropertyChanged("IsBarcode");
			}
		}

		private bool _dirty;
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

		/// <summary>
		/// Dirty is set before listeners run, and nothing in this class resets it to false.
		/// </summary>
		private void OnPropertyChanged(string propertyName) //Needed for dataBinding...
		{
			Dirty = true;
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, GetType());
		}

		public void SaveToXML(string file)
		{
			// Serializing first means an existing target is left untouched if serialization
			// throws.
			var xml = ToXML();

			// An existing target file is deleted first. The final Delete does nothing once the temp
			// file has been moved away.
			var temp = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(temp, xml);
			// File.Move throws when the destination exists, so the target is removed before the
			// move.
			System.IO.File.Delete(file);
			System.IO.File.Move(temp, file);
			System.IO.File.Delete(temp);
		}

		public static Endorsement LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<Endorsement>(xml);
		}

		public static Endorsement LoadXMLFromFile(string file)
		{
			// File and deserialization errors propagate to the caller.
			return Serializer.DeserializeResponse<Endorsement>(System.IO.File.ReadAllText(file));
		}

		#region DB Concurrency Helpers

		/// <summary>
		/// Replaces DBSynch with a fresh Copy; the snapshot stays as it is until this is called
		/// again.
		/// </summary>
		public void UpdateDBCopy()
		{
			DBSynch = Copy();
		}

		public System.Guid InstanceID { get; set; }
				
		public bool DontResetDBSynch { get; set; }
		public Endorsement DBSynch { get; set; }
		#endregion
    }
}
