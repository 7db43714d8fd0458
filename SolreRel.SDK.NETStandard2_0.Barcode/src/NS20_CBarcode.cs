/*
 * Adapts the inner CBarcode reader to this assembly's own SBarcodeField and EBarcodeType types.
 * Both GetBarcodeFields overloads follow the same path: copy the caller's list into a list of the
 * inner field type, hand that list by reference to the inner reader, then rebuild the caller's
 * list from what comes back. The raw-data overloads pass their arguments and return code through
 * unchanged. The constructor must run with a non-null devices object, since it reads that object's
 * mN48_Devices member at once.
 */
using System.Collections.Generic;

using SolreRel.SDK.NETStandard2_0.Devices;

using SolreRel.SDK.Barcode;
using SolreRel.SDK.Devices;

namespace SolreRel.SDK.NETStandard2_0.Barcode
{
    /// <summary>
    /// Wraps CBarcode, converting between this assembly's SBarcodeField and
    /// SolreRel.SDK.Barcode.SBarcodeField so callers never touch the inner type. Every call uses
    /// the device object that was passed to the constructor.
    /// </summary>
    public class NS20_CBarcode
    {
        /// <summary>
        /// This field is public and writable, so outside code can call or replace the inner reader.
        /// Every method here reads it at call time.
        /// </summary>
        public CBarcode mN48_Barcode;

        public NS20_CBarcode(NS20_CDevices pDevices)
        {
            mN48_Barcode = new CBarcode(pDevices.mN48_Devices);
        }

        public int GetBarcodeFields(string strImageFileName, ref List<SBarcodeField> lstBarcodeField)
        {
            int result = -1;

            // The list starts empty, so the inner call always receives a non-null list, even when
            // the caller passes null.
            List<SolreRel.SDK.Barcode.SBarcodeField> innerFields = new List<SolreRel.SDK.Barcode.SBarcodeField>();

            if (lstBarcodeField != null)
            {
                innerFields = new List<SolreRel.SDK.Barcode.SBarcodeField>();

                SolreRel.SDK.Barcode.SBarcodeField innerField;

                foreach (SBarcodeField field in lstBarcodeField)
                {
                    innerField = new SolreRel.SDK.Barcode.SBarcodeField();

                    // A cast between enum types keeps the underlying integer. Both enums must
                    // therefore give each barcode type the same value, or the type silently
                    // changes meaning.
                    innerField.BarcodeType = (SolreRel.SDK.Barcode.EBarcodeType)field.BarcodeType;
                    innerField.Title = field.Title;
                    innerField.Value = field.Value;

                    innerFields.Add(innerField);
                }
            }

            // The inner call gets the list by reference and may fill it or replace it.
            result = mN48_Barcode.GetBarcodeFields(strImageFileName, ref innerFields);

            // The caller's list is replaced only when the return code is zero or higher and the
            // list that comes back is non-empty. Example: result 0 with three inner fields gives
            // the caller a new three-item list. Result -1, or an empty list, leaves the caller's
            // list as it was on entry, even if that is null.
            if (result > -1 && innerFields != null && innerFields.Count > 0)
            {
                // A new list is assigned rather than the old one being cleared. Any other
                // reference to the caller's original list still sees the entries it held before
                // the call.
                lstBarcodeField = new List<SBarcodeField>();

                SBarcodeField field;

                foreach (SolreRel.SDK.Barcode.SBarcodeField innerField in innerFields)
                {
                    field = new SBarcodeField();

                    field.BarcodeType = (EBarcodeType)innerField.BarcodeType;
                    field.Title = innerField.Title;
                    field.Value = innerField.Value;

                    lstBarcodeField.Add(field);
                }
            }

            return result;
        }


        /// <summary>
        /// This mirrors the file-name overload. The byte array is passed on by reference, so any
        /// array the inner call assigns becomes visible to the caller.
        /// </summary>
        public int GetBarcodeFields(ref byte[] ImageByteArray, ref List<SBarcodeField> lstBarcodeField)
        {
            int result = -1;

            List<SolreRel.SDK.Barcode.SBarcodeField> innerFields = new List<SolreRel.SDK.Barcode.SBarcodeField>();

            if (lstBarcodeField != null)
            {
                innerFields = new List<SolreRel.SDK.Barcode.SBarcodeField>();

                SolreRel.SDK.Barcode.SBarcodeField innerField;

                foreach (SBarcodeField field in lstBarcodeField)
                {
                    innerField = new SolreRel.SDK.Barcode.SBarcodeField();

                    innerField.BarcodeType = (SolreRel.SDK.Barcode.EBarcodeType)field.BarcodeType;
                    innerField.Title = field.Title;
                    innerField.Value = field.Value;

                    innerFields.Add(innerField);
                }
            }

            result = mN48_Barcode.GetBarcodeFields(ref ImageByteArray, ref innerFields);

            // The same rule as the file-name overload applies: the caller's list is rebuilt only
            // on a non-negative code with a non-empty result.
            if (result > -1 && innerFields != null && innerFields.Count > 0)
            {
                lstBarcodeField = new List<SBarcodeField>();

                SBarcodeField field;

                foreach (SolreRel.SDK.Barcode.SBarcodeField innerField in innerFields)
                {
                    field = new SBarcodeField();

                    field.BarcodeType = (EBarcodeType)innerField.BarcodeType;
                    field.Title = innerField.Title;
                    field.Value = innerField.Value;

                    lstBarcodeField.Add(field);
                }
            }

            return result;
        }


        public int GetBarcodeRawData(string strImageFileName, ref string strBarcodeData)
        {
            // No conversion happens here. strBarcodeData holds whatever the inner reader writes,
            // and its return code is returned as is.
            return mN48_Barcode.GetBarcodeRawData(strImageFileName, ref strBarcodeData);
        }


        public int GetBarcodeRawData(ref byte[] ImageByteArray, ref string strBarcodeData)
        {
            return mN48_Barcode.GetBarcodeRawData(ref ImageByteArray, ref strBarcodeData);
        }

    }
}
