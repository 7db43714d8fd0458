using SolreRel.SDK.Devices;

namespace SolreRel.SDK.NETStandard2_0.Devices
{
    /// <summary>
    /// The values run from 0 in declared order and are cast one to one to the SDK enum, so do not
    /// reorder or insert members.
    /// </summary>
    public enum ECalrefenPentaLedColor : byte
    {
        Black,
        Red,
        Green,
        Yellow,
        Blue,
        Purple,
        Turquoise,
        White,
    }

    /// <summary>
    /// Values start at 2, so a default of 0 is not a member of this enum.
    /// </summary>
    public enum ECalrefenPentaLedUsage : byte
    {
        Permanent = 0x02,
        Flashing = 0x03
    }

    /// <summary>
    /// Document reader light color option.
    /// </summary>
    public enum ECalrefenIconLedColor
    {
        Black = 0,
        Red = 1,
        Green = 2,
        Yellow = 3,
        Blue = 4,
        Purple = 5,
        Turquoise = 6,
        White = 7
    }

    /// <summary>
    /// Document reader light usage option.
    /// </summary>
    public enum ECalrefenIconLedUsage
    {
        Permanent = 0,
        Pulsed = 1
    }

    /// <summary>
    /// Card Scan Duplex side to be performed
    /// </summary>
    public enum EDX_SCAN_SIDE
    {
        /// <summary>
        /// Duplex is 3, which is front (1) combined with back (2).
        /// </summary>
        DX_SCAN_SIDE_FRONT = 0x01,
        DX_SCAN_SIDE_BACK = 0x02,
        DX_SCAN_SIDE_DUP = 0x03
    };

    /// <summary>
    /// IDSnap 850 DX Capability constants
    /// </summary>
    public enum EIDSnap850DX_CARD_TYPE : int
    {
        IDSnap850DX_CARD_TYPE_IMAGE = 1,
        IDSnap850DX_CARD_TYPE_ID_CN = 2,
        IDSnap850DX_CARD_TYPE_PASS_CN = 3
    };

    /// <summary>
    /// Image Params for whitelevel, contrast, Gamma
    /// </summary>
    public struct EIDSnap850DX_IMAGE_PARAM
    {
        public int lBrightness;
        public int lContrast;
        public int lGamma;
    }

    /// <summary>
    /// Setting to move IDSnap 850 DX card after scanning
    /// </summary>
    public enum EIDSnap850DX_MOVE_CARD_AFTER_SCAN : int
    {
        /// <summary>Move to the rear of card</summary>
        MoveToBack = 0,
        /// <summary>Move to the front of card</summary>
        MoveToFront = 1,
        /// <summary>Move to the middle of card</summary>
        MoveToMiddle = 2
    };

    /// <summary>
    /// Position to move
    /// </summary>
    public enum EIDSnap850DX_MOVE_POS
    {
        IDSnap850DX_MOVE_POS_INSERT = 0,
        IDSnap850DX_MOVE_POS_SCAN = 1,
        IDSnap850DX_MOVE_POS_CALI = 2,
        IDSnap850DX_MOVE_POS_RECLAIM = 3,
        IDSnap850DX_MOVE_POS_EJECT_HALF = 4,
        IDSnap850DX_MOVE_POS_PERLOAD = 5,
        IDSnap850DX_MOVE_POS_SWALLOW = 6,
        IDSnap850DX_MOVE_POS_OUT = 7
    };

    /// <summary>
    /// IDSnap850DX return values
    /// </summary>
    public enum EIDSnap850DX_RetVal : int
    {
        /// <summary>
        /// All IDSnap850DX errors are negative and OK is 0, so a check for less than zero catches
        /// every failure.
        /// </summary>
        IDSnap850DX_RetErr = -50,//doc not in the scanning pos
        IDSnap850DX_RetErr_JAM = -49,//the document been jammed
        IDSnap850DX_RetErr_MEDIA = -48,//error media
        IDSnap850DX_RetErr_SIDE = -47,//error scaning side
        IDSnap850DX_RetErr_MODE = -46,//error scaning mode
        IDSnap850DX_RetErr_TYPE = -45,//error scaning document type
        IDSnap850DX_RetErr_DPI = -44,//error Resolution
        IDSnap850DX_RetErr_DELAY = -43,//error motor delay
        IDSnap850DX_RetErr_RF = -42,//Buffet mode: RF error
        IDSnap850DX_RetErr_READPIC = -41,//Buffet mode: Reading file error
        IDSnap850DX_RetErr_UNSUPPORTED = -40,//Buffet Mode: error command not supported in this mode
        IDSnap850DX_RetErr_SEND = -39,//network issue, timeout generally
        IDSnap850DX_RetErr_RECEIVE = -38,//network issue, timeout generally
        IDSnap850DX_RetErr_NODEVICE = -37,//Device not conncted
        IDSnap850DX_RetErr_OPEN = -36,//application error
        IDSnap850DX_RetErr_WLT = -35,
        IDSnap850DX_RetErr_FINGER = -34,
        IDSnap850DX_RetErr_UNCOVER = -33,
        IDSnap850DX_Ret_OK = 0,
        /// <summary>
        /// A positive value means the scan is still running, not that it failed.
        /// </summary>
        IDSnap850DX_Ret_BUSY = 1,//Valid transaction,document is in the process of scanning
    };

    /// <summary>
    /// IDSnap 850 DX scan configuration.
    /// </summary>
    public struct EIDSnap850DX_SCAN_CONF
    {
        public EIDSnap850DX_CARD_TYPE _Type;
        public EIDSnap850DX_SCAN_MODE _Mode;
        public EDX_SCAN_SIDE _Side;
        public EIDSnap850DX_SCAN_DPI _Dpi;
        public EIDSnap850DX_IMAGE_PARAM _Front;
        public EIDSnap850DX_IMAGE_PARAM _Back;
    };

    /// <summary>
    /// IDSnap2000 return values
    /// </summary>
    public enum EIDSnap2000RetVal : int
    {
        /// <summary>
        /// Values are 0 or negative.
        /// </summary>
        success = 0,
        device_offline = -100,
        device_open_fail = -101,
        read_file_error = -102,
        write_file_error = -103,
        load_3r_dll_error = -104,
        load_3rd_funcitons_error = -105,
        write_register_error = -106,
        read_register_error = -107,
        init_asic_error = -108,
        not_find_black_retangle_wile_calibrating = -109,
        write_calibrate_data_error = -110,
        read_calibrate_data_error_may_had_not_cablirated = -111,
        calibrate_fail = -112,
        image_format_error = -113,
        open_ID_reader_error = -114,
        ID_authenticate_error = -115,
        read_ID_contents_error = -116,
        not_support_functions = -117,
        parameters_error = -118,
        device_is_busying = -119,
        OCR_init_failure = -120,
        OCR_parameters_error = -121,
        OCR_not_decteced_ROI = -122,
        OCR_fail = -123,
        not_support_card_type = -124,
        no_barcode_be_detected = -125,
        illegal_argument_while_decode_barcode = -126,
        barcode_decode_failed = -127,
        barcode_decode_result_verifiy_failed = -128,
        /// <summary>
        /// Has the same value, -127, as barcode_decode_failed, so the two cannot be told apart and
        /// a switch on both fails to compile.
        /// </summary>
        no_authorization = -127,
        /// <summary>
        /// Skips -128, which is taken by barcode_decode_result_verifiy_failed.
        /// </summary>
        please_connect_the_vendor = -129
    }

    /// <summary>
    /// IDSnap2000 Sensor Light
    /// </summary>
    public enum EIDSnap2000CameraSensorLight
    {
        /// <summary>Sensor light is off</summary>
        SENSOR_LIGHT_OFF = 0x00,
        /// <summary>IR light of sensor is on</summary>
        SENSOR_LIGHT_IR = 0x01,
        /// <summary>White light of sensor is on</summary>
        SENSOR_LIGHT_WH = 0x02,
        /// <summary>UV light of sensor is on</summary>
        SENSOR_LIGHT_UV = 0x03
    }

    /// <summary>
    /// IDSnap2000 Lights
    /// </summary>
    public enum EIDSnap2000LedLight
    {
        /// <summary>Red and green LEDs are both off.</summary>
        LED_LIGHT_ALL_OFF = 0x00,
        /// <summary>Green LED is on.</summary>
        LED_LIGHT_GREEN_ON = 0x01,
        /// <summary>Red LED is on.</summary>
        LED_LIGHT_RED_ON = 0x02,
        /// <summary>Both Red and Green LEDs are on.</summary>
        LED_LIGHT_ALL_ON = 0x03
    }

    /// <summary>
    /// ESeekM500
    /// </summary>
    public enum ECardStatus : int
    {
        /// <summary>
        /// Members are numbered 0, 1, 2 in declared order, so unknown is 0 and is the default.
        /// </summary>
        CARD_STATUS_UNKNOW,
        CARD_STATUS_OFF,
        CARD_STATUS_ON
    }

    /// <summary>
    /// These are the values carried in ESeekM500EventArgs.iEvent. The numbering has gaps, and
    /// negative values report device errors.
    /// </summary>
    public enum EESeekM500_EventType : int
    {
        EV_READY = 0,
        EV_MID_SEN = 1,
        EV_MS_RDY = 2,
        EV_NAT_RDY = 3,
        EV_BC_RDY = 4,
        EV_RGB_RDY = 5,
        EV_IR_RDY = 6,
        EV_UV_RDY = 7,
        EV_EJECTED = 8,  // Same as Card Removed successfully.
        EV_CANCEL = 9,
        EV_USB_ON = 10,

        EV_USB_OFF = 11,

        /// <summary>
        /// Card and door events start at 20, separate from the scan-stage events 0 to 11.
        /// </summary>
        EV_CARD_IN = 20,        // SD_REC_CARD
        EV_CARD_OUT = 21,       // CARD_REMOVED
        EV_DOOR_OPEN = 24,      // Scanner module door opened
        EV_DOOR_CLOSE = 25,     // Scanner module door closed
        EV_EJECT_BUT = 26,      // Scanner module eject button pressed
        EV_CARD_JAM = 29,       // SD_CARD_JAM
        EV_WHITE_CARD = 30,     // White Card inserted
        EV_WHITE_CAL = 31,      // Calibration done
        EV_WHITE_CALV = 33,     // Calibration verified
        EV_CLEAN_CARD = 34,     // Cleaning Card was inserted

        /// <summary>
        /// Negative values are error reports, not scan progress.
        /// </summary>
        EV_ERR_FW_VER = -1, //ERROR,FIRMWARE VRESION 0
        EV_ERR_BC_VER = -2, //ERROR,BC Vrsn 0
        EV_ERR_SER_NUM = -3,//ERROR,SERIAL NO 0
        EV_ERR_AFE_REG = -4,//ERROR,AFE REG 0X0-0X8 
        EV_ERR_FW_UPGR = -5, //ERROR,FIRMWARE UPGRADE
    }
}
