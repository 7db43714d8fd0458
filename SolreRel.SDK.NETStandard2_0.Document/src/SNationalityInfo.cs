using System;
namespace SolreRel.SDK.NETStandard2_0.Document

{
    /*
     * @brief The Nationality information
     */
    public struct SNationalityInfo
    {
        /*!
         * @brief Name of the nation to which the Card or Document belongs to.
         */
        public String Name;
        /*!
         * @brief ISO 3166 2 digits country code.
         */
        public String ISOCode2;
        /*!
         * @brief ISO 3166 3 digits country code.
         */
        public String ISOCode3;
        /*!
         * @brief Non-ISO country code.
         */
        public String Code;
        /*!
        * @brief Geopolitical Region to which the country belongs.
        */
        public EDocumentRegion Region;
    }
}
