using System;

namespace SolreRel.SDK.NETStandard2_0.Document
{
    /*!
     * @brief Enumerates the geopolitical regions of documents.
     */
    public enum EDocumentRegion
    {
        /*! Enum value reserved for future use ensuring future compatibility of enumeration value
         */
        Unknown = -1,
        /// <summary>
        /// Values count up from 0 in declaration order, so inserting a member here shifts every
        /// region after it.
        /// </summary>
        USA,
        Canada,
        South_America,
        Europe,
        Australia,
        Asia,
        Africa,
        GGeneral_Documents,
        Oceania,
    }
}
