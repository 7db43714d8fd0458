using System;

namespace SolreRel.SDK.NETStandard2_0.Document
{
	/*! 
	 * @brief Tells whether we are currently extracting information for the front side of the document or for the back.
	 */
	public enum EDocumentSide
	{
		/*! Enum value reserved for future use ensuring future compatibility of enumeration value
		 */
		Unknown=-1,
		/// <summary>
		/// Front is 0 and Back is 1, following Unknown at -1.
		/// </summary>
		Front,      /*!<  Front of the document. */
		Back        /*!<  Back of the document. */
	}


}
