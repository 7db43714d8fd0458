/*
 * Adapts the device layer's stripe parser to this library's own field type. The constructor builds
 * the underlying parser from a devices wrapper. ParseMagStripe copies the caller's raw data and
 * three tracks into the device layer's struct and runs the parser. It then copies each result's
 * title and value into a new list, keeping the parser's order.
 */
using SolreRel.SDK.MagneticLib;
using System.Collections.Generic;

using SolreRel.SDK.NETStandard2_0.Devices;

namespace SolreRel.SDK.NETStandard2_0.Magnetic
{
    public class NS20_CMagnetic
    {

        public CMagnetic mN48_Magnetic;
        public NS20_CMagnetic(NS20_CDevices pDevices)
        {
            mN48_Magnetic = new CMagnetic(pDevices.mN48_Devices);
        }


        public List<SMagneticField> ParseMagStripe(SMagneticStripeData pMagneticStripeData)
        {
            List<SMagneticField> lMagneticFields = new List<SMagneticField>();
            SMagneticField MagneticField;

            SolreRel.SDK.Devices.SMagneticStripeData MagData = new SolreRel.SDK.Devices.SMagneticStripeData();

            MagData.RAW_Data = pMagneticStripeData.RAW_Data;
            MagData.Track1 = pMagneticStripeData.Track1;
            MagData.Track2 = pMagneticStripeData.Track2;
            MagData.Track3 = pMagneticStripeData.Track3;

            List<MagneticLib.SMagneticField> lMagFields = mN48_Magnetic.ParseMagStripe(MagData);
            // A null result from the parser yields an empty list rather than null, so callers can
            // iterate without checking.
            if (lMagFields != null)
            {
                lMagneticFields = new List<SMagneticField>();

                foreach (MagneticLib.SMagneticField MagField in lMagFields)
                {
                    MagneticField = new SMagneticField();

                    MagneticField.Title = MagField.Title;
                    MagneticField.Value = MagField.Value;

                    lMagneticFields.Add(MagneticField);
                }
            }

            return lMagneticFields;
        }
    }
}
