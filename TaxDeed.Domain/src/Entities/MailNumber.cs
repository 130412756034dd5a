/*
 * Keeps display and lookup helpers for a mail number record, and builds mailing barcode data from
 * a service type code, a DUNS value and a sequence number. MailNumber gives formatted read-only
 * views of its mail fields, reads and writes properties by name through reflection, and keeps a
 * DBSynch snapshot made by copying through MailNumberDTO. BarCodeNumber is filled by CreateNew.
 * PIC lays its three numbers into a digit array, PICNUMBER turns that array into 19 digits plus
 * the MOD10 digit, and BarCode wraps the result with start, check and stop characters. Every
 * derived value is worked out again on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public partial class MailNumber : INotifyPropertyChanged, ICoreLib
    {
        
        #region Properties

        public override string ToString()
        {
            // Null values fall back to defaults: AuctonDateId shows as 0 and SurplusMailing as
            // False.
            return "MailNumber Id=" + this.Id
                + "MailNumber=" + this.TheMailNumber
                + " AuctionDateId=" + this.AuctonDateId.GetValueOrDefault()
                + " Surplus=" + this.SurplusMailing.GetValueOrDefault().ToString() ;

        }


        /// <summary>
        /// SurplusMailing gets a value from the start instead of null, though Surplus and ToString
        /// treat null and false alike.
        /// </summary>
        public static MailNumber CreateNew()
        {
            MailNumber pObj_new = new MailNumber();
            pObj_new.SurplusMailing = false;
            
            return pObj_new;
        }

        public System.DateTime AuctionDate { get; set; }

        public string AuctionDateFormatted
        {
            get
            {
                // An AuctionDate that was never set holds DateTime.MinValue, so it shows as an
                // empty string instead of 01/01/0001.
                if (this.AuctionDate == DateTime.MinValue)
                {
                    return "";
                }

                // This uses a 12-hour clock with AM/PM, so 14:05:09 shows as 02:05:09 PM.
                return this.AuctionDate.ToString("MM/dd/yyyy hh:mm:ss tt");

            }
        }

        /// <summary>
        /// The certified number wins. The registered number is returned only when the certified one
        /// is empty by IsEmpty, and it may itself be empty.
        /// </summary>
        public string TheMailNumber
        {
            get
            {
                if (this.CertifiedMailNumber.IsEmpty())
                { return this.RegisteredMailNumber; }
                else
                {
                    return this.CertifiedMailNumber;
                }
            }
        }

        public string Surplus
        {
            get
            {
                if (this.SurplusMailing.GetValueOrDefault())
                {
                    return "Yes";
                }
                else
                {
                    return "";
                }
            }
        }

        public string Sent
        {
            get
            {
                if (this.SentToMailIntegration.GetValueOrDefault())
                {
                    return "X";
                }
                else
                {
                    return "";
                }
            }
        }


        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public MailNumber DBSynch { get; set; }
        /// <summary>
        /// The snapshot comes from Copy, so it holds only what MailNumberDTO carries.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }
        #endregion

        #region GetPropByName

        /// <summary>
        /// This looks up a public property by its exact name and returns its ToString text. An
        /// unknown name, an indexer, a null value or any exception, such as a getter that throws,
        /// all give an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return string.Empty; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return string.Empty; } //' metod has parameters

                var objV = prop.GetValue(this, null);

                if (objV == null) { return string.Empty; }
                return objV.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }


        /// <summary>
        /// The value is unboxed as DateTime, so a DateTime? that has a value works. Any other type
        /// throws InvalidCastException, which the catch turns into an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return string.Empty; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return string.Empty; } //' metod has parameters

                var objV = prop.GetValue(this, null);

                if (objV == null) { return string.Empty; }
                DateTime t = (DateTime)objV;
                return t.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        #endregion

        #region SetPropByName

        /// <summary>
        /// An unknown name, an indexer, a read-only property or a value of the wrong type all end
        /// silently with nothing changed.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return; } //' metod has parameters

                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        #endregion

        #region Copy
        public MailNumber Copy()
        {
                MailNumberDTO dto = MailNumberDTO.GetDTOFromDomainEntity(this);
                return MailNumberDTO.GetDomainEntityFromDTO(dto);
        }

        #endregion

        public MailNumber()
        {
            this.InstanceID = Guid.NewGuid();
        }
    }

    /// <summary>
    /// Turns three integers into a numeric mail piece identifier and a barcode string.
    /// </summary>
    public class BarCodeNumber
    {
        public static BarCodeNumber CreateNew(bool certified, int duns, int seq)
        {
            var code = new BarCodeNumber();

            code.CertifiedMail = certified;
            code.DUNS = duns;
            code.SeqenceNumber = seq;                       
            return code;
        }
        /// <summary>
        /// StartCode and StopCode are single characters at the two ends of BarCode, and StartCode's
        /// character code also seeds MOD13.
        /// </summary>
        public string StartCode
        {
            get {
                return char.ToString((char)105);
            }
        }
        public string StopCode
        {
            get {
                return char.ToString((char)106);
            }
        }
        public bool CertifiedMail { get; set; }
        public int ServiceTypeCode
        {
            get {
                if(CertifiedMail)
                {
                    return 71;
                }
                else
                {
                    return 77;
                }
            }
        }
        public int DUNS { get; set; }
        public int SeqenceNumber { get; set; }
        /// <summary>
        /// The number is zero-padded to the given width and the digit at the 1-based position from
        /// the left is returned; for 42 at width 9 the text is 000000042, so position 8 gives 4. A
        /// wider number is not cut, and a leading minus sign fails TryParse and gives 0.
        /// </summary>
        public int GetPositionDigitOfNumber(int number, int digits, int position)
        {
            var sDigitOut = number.ToString("D" + digits);
            var sDigit = sDigitOut.Substring(position - 1, 1);
            int Code = 0;
            int.TryParse(sDigit, out Code);
            return Code;
        }
        /// <summary>
        /// Indices 20-19 hold the service type code, 18-10 the nine DUNS digits and 9-2 the eight
        /// sequence digits, each read left to right as the index falls. Indices 1 and 0 stay 0.
        /// </summary>
        public int[] PIC
        {
            get
            {
                int[] pic = new int[21];
                pic[20] = GetPositionDigitOfNumber(ServiceTypeCode, 2 , 1);
                pic[19] = GetPositionDigitOfNumber(ServiceTypeCode, 2, 2);
                pic[18] = GetPositionDigitOfNumber(DUNS, 9, 1);
                pic[17] = GetPositionDigitOfNumber(DUNS, 9, 2);
                pic[16] = GetPositionDigitOfNumber(DUNS, 9, 3);
                pic[15] = GetPositionDigitOfNumber(DUNS, 9, 4);
                pic[14] = GetPositionDigitOfNumber(DUNS, 9, 5);
                pic[13] = GetPositionDigitOfNumber(DUNS, 9, 6);
                pic[12] = GetPositionDigitOfNumber(DUNS, 9, 7);
                pic[11] = GetPositionDigitOfNumber(DUNS, 9, 8);
                pic[10] = GetPositionDigitOfNumber(DUNS, 9, 9);
                pic[9]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 1);
                pic[8]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 2);
                pic[7]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 3);
                pic[6]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 4);
                pic[5]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 5);
                pic[4]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 6);
                pic[3]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 7);
                pic[2]  = GetPositionDigitOfNumber(SeqenceNumber, 8, 8);

                return pic;
            }
        }

        public string PICNUMBER
        {
            get
            {
                // Reversing puts index 20 first. The first 19 digits are kept and the two trailing
                // zeros are dropped. For example, certified mail with DUNS 123456789 and sequence
                // 2 gives 7112345678900000002, and adding check digit 7 gives
                // 71123456789000000027.
                var rpic = string.Join("", Enumerable.Reverse(this.PIC));
                return rpic.Substring(0, 19) + this.MOD10;
            }
        }

        public string HumanNumber
        {
            get
            {
                // The example above reads 7112 3456 7890 0000 0027.
                return this.PICNUMBER.Substring(0, 4)
               + " " + this.PICNUMBER.Substring(4, 4)
               + " " + this.PICNUMBER.Substring(8, 4)
               + " " + this.PICNUMBER.Substring(12, 4)
               + " " + this.PICNUMBER.Substring(16, 4);
            }
        }
        public string BarCode
        {
            get {
                // The result is 23 characters: start marker, 20 digits, check character and stop
                // marker.
                return StartCode + PICNUMBER + MOD13C + StopCode;

            }
        }


        /// <summary>
        /// Digits at the even indices 2-20 count three times and digits at the odd indices 3-19
        /// count once. The result is the digit from 0 to 9 that brings the total to a multiple of
        /// 10. In the example, 34 times 3 is 102, plus 21 makes 123, so the check digit is 7.
        /// </summary>
        public int MOD10
        {
            get {
                int evenSum = 0;
                for(int i=2; i< PIC.Length; i += 2)
                {
                    evenSum += PIC[i];
                }
                int evenX3 = evenSum * 3;
                int oddSum = 0;
                for (int i = 3; i < PIC.Length-1; i += 2)
                {
                    oddSum += PIC[i];
                }
                int total = evenX3 + oddSum;
                int checkDigit = 0;
                for (int i =0; i <10;  i++)
                {
                    if ((total+i)%10 == 0)
                    {
                        checkDigit = i;
                        break;
                    }
                }
                return checkDigit;
            }
        }

        /// <summary>
        /// This sums character codes, not digit values. It starts from StartCode's code and adds
        /// each PICNUMBER character's code times its index, so p[0] has weight 0, and the sum
        /// modulo 103 falls in 0-102.
        /// </summary>
        public int MOD13
        {
            get {
                int value = this.StartCode.ToCharArray()[0];
                var p = this.PICNUMBER.ToCharArray();
                for(int i =1; i < p.Length; i++)
                {
                    value += (i) * p[i]; 
                }
                return value % 103;
            }
        }
        public string MOD13C
        {
            get {
                return char.ToString((char)this.MOD13);
            }

        }
    }
}
