using System;
using System.Collections.Generic;

namespace SolreRel.SDK.NETStandard2_0.Document
{
	/**
	 * @brief Document::SetFieldsIDToErase struct of the SolreRelSDK.
	 */
	public struct SEraseFields
	{
		 /**
		  * @brief List of IDs of fields to be erased.
		  */
		public List<int> FieldsIDToEraseList;
		 /**
		  * @brief If true the fields will be erased.
		  */
		public Boolean EnableEraseFields;
		 /**
		  * @brief Color used to erase fields.
		  */
		public System.Drawing.Color EraseFieldsColor;
	}
}
