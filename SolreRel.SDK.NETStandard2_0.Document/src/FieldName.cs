using System;

namespace SolreRel.SDK.NETStandard2_0.Document
{
    /// <summary>
    /// GetFieldName returns the engine's FieldName type, not this struct.
    /// </summary>
    public struct FieldName
    {
        public EFieldID FieldID; /*!< Field id */
        public String Name;     /*!< Name of the Field */
        public String OCRName;  /*!< Official Abreviation */
    }
}
