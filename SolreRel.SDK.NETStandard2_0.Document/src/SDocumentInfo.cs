using System;
using System.Collections.Generic;

namespace SolreRel.SDK.NETStandard2_0.Document
{
    /*
     * @brief The document's information struct.
     * 
     */
    public struct SDocumentInfo
    {
        /*!
         * @brief The parsed type of the provided image.
         */
        public String DocumentType;

        /*!
         * @brief The parsed region to which the provided image belongs.
         */
        public EDocumentRegion DocumentRegion;

        /*!
         * @brief Country information of the provided document.
         */
        public SCountryInfo DocumentCountry;

        /*!
         * @brief he parsed state of the provided document.
         */
        public String DocumentState;

        /*!
         * @brief OCR fields extraced from the image.
         */
        public List<OCR.SOCRField> Fields;

        /*! 
        * @brief The extracted front of the document for the first page of the document.
        */
        public byte[] FrontImage;

        /*!
         * @brief	The extracted front IR capture of the document, if available.
         */
        public byte[] FrontIRImage;

        /*!
         * @brief The extracted front UV capture of the document, if available.
         */
        public byte[] FrontUVImage;

        /*!
         * @brief The extracted back of the document for the first page of the document.
         */
        public byte[] BackImage;

        /*!
        * @brief	The extracted face capture of the document.
        */
        public byte[] FaceImage;

        /*!
       * @brief	The extracted ghost face capture of the document.
       */
        public byte[] GhostFaceImage;
        /*!
        * @brief	The extracted signature capture of the document.
        */
        public byte[] SignatureImage;
        
        /*!
        * @brief	The extracted fingerprint capture of the document.
        */
        public byte[] FingerprintImage;
		
		/*! 
        * @brief Which side of the document is being currently being extracts.
        */
        public EDocumentSide DocumentSide;

        /*!
         * @brief	Text extracted from the ID's classification. (e.g. "P" for passport)
         */
        public String DocumentClassification;

        /*!
         * @brief	Issuing state or country
         */
        public String IssuingState;

        /*!
         * @brief	The Nationality information
         */
        public SNationalityInfo DocumentNationality;
    }

}
