using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;


namespace Calrefen.FullPage
{
  #region classes

  /// <summary>
  /// Represents the information about a plug state change of the device.
  /// </summary>
  /// <remarks></remarks>
  public class PlugEventArgs : EventArgs
  {
    /// <summary>
    /// This class represents the information about a plug state change of the device. Applications should set this information.
    /// </summary>
    /// <param name="state">This parameter specifies the current state of the device: plugged or unplugged.</param>
    public PlugEventArgs(PlugState state)
    {
      this.State = state;
    }
    /// <summary>
    /// This property  specifies the corresponding plug state to the plug event.
    /// </summary>
    /// <value>This property is set to plugged or unplugged. It reflects the current state of the device.</value>
    public PlugState State { get; private set; }
  }

  /// <summary>
  /// This class represents information about the touch position on the display.
  /// </summary>
  /// <remarks></remarks>
  public class TouchEventArgs : EventArgs
  {
    /// <summary>
    /// This class represents information about the touch position. Applications should set touch position information. It contains the relative vertical and horizontal coordinates.
    /// </summary>
    /// <param name="position">>This parameter specifies the relative horizontal and vertical position of the touch on the display.</param>
    public TouchEventArgs(Pair<double> position)
    {
      this.Position = position;
    }

    /// <summary>
    /// This property specifies the relative position of the touch.
    /// </summary>
    /// <value>This property contains the relative vertical and horizontal position of the display edges.</value>
    public Pair<double> Position { get; private set; }
  }

  /// <summary>
  /// This class represents the scanned barcode.
  /// </summary>
  /// <remarks></remarks>
  public class BarcodeEventArgs : EventArgs
  {
    /// <summary>
    /// This class represents the scanned barcode. Applications should read the scanned barcode. It contains the decoded data.
    /// </summary>
    /// <param name="data"></param>
    public BarcodeEventArgs(byte[] data)
    {
      this.Data = data;
    }

    /// <summary>
    /// The data represents the binary data of the barcode.
    /// </summary>
    /// <value>This property contains the decoded barcode data as byte stream.</value>
    public byte[] Data { get; private set; }
  }

  /// <summary>
  /// This class represents the scanned machine readable zone (MRZ).
  /// </summary>
  /// <remarks></remarks>
  public class MsrEventArgs : EventArgs
  {
    /// <summary>
    /// This class represents the scanned MRZ. Applications should read the scanned MRZ. It contains the decoded MRZ data.
    /// </summary>
    /// <param name="data"></param>
    public MsrEventArgs(byte[] data)
    {
      this.Data = data;
    }
    /// <summary>
    /// This property specifies decoded the scanned MRZ data.
    /// </summary>
    /// <value>The string data contains the decoded data of the MRZ.</value>
    public byte[] Data { get; private set; }
  }

  /// <summary>
  /// This class represents the scanned text.
  /// </summary>
  /// <remarks></remarks>
  public class OcrEventArgs : EventArgs
  {
    /// <summary>
    /// >This class represents the scanned text. Applications should read the scanned text. It contains the decoded data.
    /// </summary>
    /// <param name="data"></param>
    public OcrEventArgs(string data)
    {
      this.Data = data;
    }

    /// <summary>
    /// This property specifies the decoded text data.
    /// </summary>
    /// <value>This property contains the decoded character stream.</value>
    public string Data { get; private set; }
  }


  /// <summary>
  /// Represents the exception that is thrown when a function does not work as expected.
  /// </summary>
  /// <remarks></remarks>
  public class PsaException : System.Exception
  {
    #region public fields

    /// <summary>
    /// Holds the native result code that made the call fail, or Fail when none was given.
    /// </summary>
    public Result Result;

    #endregion

    #region constructors

    public PsaException() : base()
    {
      // Every constructor that takes no Result sets Fail, so Result is never left at its default
      // of Success.
      this.Result = Result.Fail;
    }
    public PsaException(string message) : base(message)
    {
      this.Result = Result.Fail;
    }
    /// <summary>
    /// When message is null, the enum name of result becomes the message, for example
    /// "Device_NotFound".
    /// </summary>
    public PsaException(Result result, string message = null) : base(message ?? result.ToString())
    {
      this.Result = result;
    }
    public PsaException(string message, PsaException inner) : base(message, inner)
    {
      this.Result = Result.Fail;
    }
    protected PsaException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    {
      this.Result = Result.Fail;
    }

    #endregion

		#region methods

		/// <summary>
		/// Assert for common api functions.
		/// </summary>
		/// <param name="result">result primitive</param>
		/// <param name="message">message to throw if result primitive indicates an error</param>
		public static void Assert(int result, string message = null)
		{
			// return if success
			if (result == (int)Result.Success)
				return;
			
			// retrieve message if not set
			if (message == null)
			{
				Result apiResult = Result.Fail;
				// The text is fetched from the driver only when the caller supplied no message.
				// The value written into apiResult is not used, and the exception always carries
				// the result passed in.
				message = Api.getLastPSAError(ref apiResult);
			}

			// throw exception
			throw new PsaException((Result)result, message);
		}

		/// <summary>
		/// Assert for common api functions.
		/// </summary>
		/// <param name="result">result primitive</param>
		/// <param name="message">message to throw if result primitive indicates an error</param>
		public static void Assert(Result result, string message = null)
		{
			// return if success
			if (result == Result.Success)
				return;
			
			// retrieve message if not set
			if (message == null)
			{
				Result apiResult = Result.Fail;
				// The text is fetched from the driver only when the caller supplied no message.
				// The value written into apiResult is not used, and the exception always carries
				// the result passed in.
				message = Api.getLastPSAError(ref apiResult);
			}

			// throw exception
			throw new PsaException(result, message);
		}

		#endregion
  }

  /// <summary>
  /// This class provides some tools for image data representation.
  /// </summary>
  /// <remarks></remarks>
  public class Tools
  {
    #region methods
		/// <summary>
		/// Converts a zero-terminated cstr to a string
		/// </summary>
		/// <param name="data">buffee containing zero-terminated cstr</param>
		/// <returns>converted string</returns>
		public static string CstrToString(byte[] data)
		{
			var ascii = System.Text.Encoding.ASCII;
			// Only the bytes before the first zero are decoded. If no zero is present, the whole
			// buffer becomes the string.
			var zeroIdx = Array.FindIndex(data, 0, x => x == 0);
			// ASCII decoding turns bytes above 127 into '?'.
			return (zeroIdx < 0) ? ascii.GetString(data) : ascii.GetString(data, 0, zeroIdx);
		}

		/// <summary>
		/// This method converts a <see cref="System.Drawing.Bitmap"/> to raw data.
		/// </summary>
		/// <param name="bmp">The <see cref="System.Drawing.Bitmap"/> to convert.</param>
		/// <returns>The raw data of the bitmap.</returns>
		/// <remarks></remarks>
		public static byte[] BitmapToRaw(Bitmap bmp)
		{
			// Lock the bitmap
			BitmapData bmpData = bmp.LockBits(new Rectangle(new Point(), bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			// Calculate the number of bytes
			int numBytes = (bmp.Width * bmp.Height * 3);

			// The buffer holds exactly three bytes per pixel with no row padding. For example, 640
			// x 480 gives 921600 bytes.
			byte[] data = new byte[numBytes];

			// Copy loop
			unsafe
			{
				// The array is pinned so the garbage collector cannot move it while the raw
				// pointers into it are in use.
				fixed (byte* dataPtr = data)
				{
					for (int i = 0; i < bmp.Height; i++)
					{
						// GDI+ pads each source row to Stride bytes, so each row start is computed
						// from Stride, while the destination rows are packed tightly at Width * 3
						// bytes. For example, a width of 3 gives 9 destination bytes per row but a
						// Stride of 12.
						byte* srcPtr = (byte*)bmpData.Scan0 + (i * bmpData.Stride);
						byte* dstPtr = dataPtr + (i * bmp.Width * 3);
						byte* endPtr = dstPtr + (bmp.Width * 3);
						while (dstPtr < endPtr)
						{

							// Format24bppRgb keeps pixels in memory as blue, green, red, so
							// swapping bytes 0 and 2 makes the returned buffer red, green, blue
							// per pixel.
							dstPtr[2] = srcPtr[0];
							dstPtr[1] = srcPtr[1];
							dstPtr[0] = srcPtr[2];

							dstPtr += 3;
							srcPtr += 3;
						}
					}
				}
			}

			// Unlock the bitmap
			bmp.UnlockBits(bmpData);

			return data;
		}
	

    /// <summary>
    /// This method converts a data array of raw data to a <see cref="System.Drawing.Bitmap"/>.
    /// </summary>
    /// <param name="rawData">The raw data  as data array.</param>
    /// <param name="width">The width of the image.</param>
    /// <param name="height">The height of the image.</param>
    /// <returns>The <see cref="System.Drawing.Bitmap"/> which results out of the raw data.</returns>
    /// <remarks></remarks>
    public static Bitmap RawToBitmap(byte[] rawData, int width, int height)
    {
      // Create the bitmap
      Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);

      // Lock the bitmap
      BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly,
          PixelFormat.Format24bppRgb);

      // Copy loop
      unsafe
      {
        byte* dstPtr = (byte*)bmpData.Scan0;

        for (int y = 0; y < height; y++)
        {
          // The row pointer is reset from Scan0 and Stride on every row, because rows in the
          // locked bitmap can be longer than width * 3.
          dstPtr = (byte*)bmpData.Scan0 + (bmpData.Stride * y);

          for (int x = 0; x < width; x++)
          {

            // rawData must hold at least width * height * 3 bytes in red, green, blue order. The
            // bytes are swapped into the blue, green, red layout of the bitmap, which mirrors
            // BitmapToRaw, so a round trip gives back the same pixels.
            dstPtr[(x * 3) + 2] = rawData[((y * width) + x) * 3];
            dstPtr[(x * 3) + 1] = rawData[((y * width) + x) * 3 + 1];
            dstPtr[(x * 3) + 0] = rawData[((y * width) + x) * 3 + 2];

          }

        }

      }

      // Unlock the bitmap
      bmp.UnlockBits(bmpData);

      return bmp;
    }


    /// <summary>
    /// This method converts a data array of raw 8-bit gray data to a <see cref="System.Drawing.Bitmap"/>.
    /// </summary>
    /// <param name="rawData">The raw data as data array.</param>
    /// <param name="width">The width of the image.</param>
    /// <param name="height">The height of the image.</param>
    /// <returns>The <see cref="System.Drawing.Bitmap"/> which results out of the data raw 8 bit data.</returns>
    /// <remarks></remarks>
    public static Bitmap Raw8BitToBitmap(byte[] rawData, int width, int height)
    {
      // Create the bitmap
      Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);

      // Lock the bitmap
      BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly,
          PixelFormat.Format24bppRgb);

      // Copy loop
      unsafe
      {
        byte* dstPtr = (byte*)bmpData.Scan0;

        for (int y = 0; y < height; y++)
        {
          dstPtr = (byte*)bmpData.Scan0 + (bmpData.Stride * y);

          for (int x = 0; x < width; x++)
          {

            // rawData must hold at least width * height bytes, one gray value per pixel. The same
            // value is written to all three channels, so the bitmap looks gray but is stored as
            // 24-bit.
            byte value = rawData[(y * width) + x];

            dstPtr[x * 3 + 2] = value;
            dstPtr[x * 3 + 1] = value;
            dstPtr[x * 3 + 0] = value;

          }

        }

      }

      // Unlock the bitmap
      bmp.UnlockBits(bmpData);

      return bmp;
    }

    /// <summary>
    /// Returns null when bmp is null or when GDI+ reports an ExternalException during encoding, so
    /// callers must check for null.
    /// </summary>
    public static byte[] BitmapToPng(Bitmap bmp)
    {
      if (bmp != null)
      {
        try
        {
          using (var memStream = new System.IO.MemoryStream())
          {
            // ToArray copies the encoded bytes out, so the result stays valid after the stream is
            // disposed.
            bmp.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
            return memStream.ToArray();
          }
        }
        catch(System.Runtime.InteropServices.ExternalException)
        {
        }
      }
      return null;
    }

		#endregion

	}
	
	/// <summary>
	/// This class represents all information about the Dll and the API.
	/// </summary>
	/// <remarks></remarks>
	public class ApiInfo
	{
		// field
		public string DllCompileDate;
		public string DllCompileTime;
		public string DllVersion;

		public int ApiVersion;
		public int ApiNumber;
	}

	/// <summary>
	/// This class represents all information about the firmware of the device.
	/// </summary>
	/// <remarks></remarks>
	public class DeviceInfo
	{
		// fields

		/// <summary>
		/// Firmware compile date on device.
		/// </summary>
		public string CompileDate;
		
		/// <summary>
		/// Firmware compile time on device.
		/// </summary>
		public string CompileTime;

		/// <summary>
		/// Features, that ar supported by the device
		/// </summary>
		public DeviceInfoFlags Features;

		public int Version;

		public int Number;

		/// <summary>
		/// Int16 is signed, so an id above 0x7FFF reads as a negative number.
		/// </summary>
		public Int16 Vid;

		public Int16 Pid;
	}
	

	/// <summary>
	/// This class represents scan settings for scanning document. It combines the light settings and the resolution, which is used for both image types.
	/// </summary>
	/// <remarks></remarks>
	public class ScanSettings
	{
		#region fields

		/// <summary>
		/// This parameter defines the scan conditions with infrared light. It is normale settled to ScanLightFlags.Use.
		/// </summary>
		public ScanLightFlags Infrared = ScanLightFlags.None;

		/// <summary>
		/// This parameter defines the scan conditions with visible light. It is normale settled to ScanLightFlags.Use.
		/// </summary>
		public ScanLightFlags Visible = ScanLightFlags.None;

		/// <summary>
		/// This parameter defines the scan conditions with ultraviolet light. It is normale settled to ScanLightFlags.Use or ScanLight.None.
		/// </summary>
		public ScanLightFlags Ultraviolet = ScanLightFlags.None;

		/// <summary>
		/// This parameter defines the scan conditions with visible and ultraviolet light. It is normale settled to ScanLightFlags.None.
		/// </summary>
		public ScanLightFlags UltravioletVisible = ScanLightFlags.None;

		/// <summary>
		/// This parameter defines the scan resolution.
		/// </summary>
		public ScanResolution Resolution = ScanResolution.Default;

		/// <summary>
		/// This parameter defines the scan specific falgs
		/// </summary>
		public ScanFlags Flags = ScanFlags.None;

		#endregion
	}
	

	/// <summary>
	/// This class represents all information about the image of the document.
	/// </summary>
	/// <remarks></remarks>
	public class ResolutionInfo
	{
		#region fields

		/// <summary>
		/// This parameter specifies the width of the document image in pixel
		/// </summary>
		public int ImageWidth = 0;
		/// <summary>
		/// This parameter specifies the height of the document image in pixel.
		/// </summary>
		public int ImageHeight = 0;
		/// <summary>
		/// This parameter specifies the horizontal resolution of the document image in pixel per meter.
		/// </summary>
		public int PixelPerMeterX = 0;
		/// <summary>
		/// This parameter specifies the vertical resolution of the document image in pixel per meter.
		/// </summary>
		public int PixelPerMeterY = 0;

		#endregion
	}

  /// <summary>
  /// This structure represents a Pair for two values.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  /// <remarks></remarks>
  public struct Pair<T>
  {
    #region public Fields    

    /// <summary>
    /// This parameter is the first value of type T.
    /// </summary>
    public T X;
    /// <summary>
    /// This parameter is the second value of type T.
    /// </summary>
    public T Y;

    #endregion

    #region Konstruktoren

    /// <summary>
    /// This constructor sets the two parameters of the Pair
    /// </summary>
    /// <param name="x">Fist parameter of type T</param>
    /// <param name="y">Second parameter of type T</param>
    public Pair(T x, T y)
    {
      this.X = x;
      this.Y = y;
    }

    #endregion

  }

  #endregion

  #region structure

	/// <summary>
	/// This structure defines the settings for the buzzer.
	/// </summary>
	/// <remarks></remarks>
	public struct BuzzerSettings
	{
		/// <summary>
		/// Carries the same fields as TPSABuzzerSettings2, which lays them out for the driver.
		/// </summary>
		public byte Volume;
		public int Duration;
		public int HighTime;
		public int LowTime;
	}

  #endregion

  #region interne API structure

  /// <summary>
  /// Pack = 1 removes padding, so the managed layout must match the native one byte for byte.
  /// CompileDate takes bytes 0-11, CompileTime takes 12-20, Version starts at offset 21, and the
  /// total size is 29 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TPSAAPIInfo
  {
    /// <summary>
    /// ByValArray embeds a fixed number of bytes inline. The array must have exactly SizeConst
    /// elements when it is marshalled back to native code.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=12, ArraySubType=UnmanagedType.U1)]
    public byte[] CompileDate;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = UnmanagedType.U1)]
    public byte[] CompileTime;
    public int Version;
    public int Number;
  }

  /// <summary>
  /// With Pack = 1, the dates take 21 bytes and the seven one-byte flags take 7 more, so Version
  /// sits at offset 28, Number at 32, and the total is 36 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct TPSADeviceInfo
  {
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=12)]
    public byte[] CompileDate;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=9)]
    public byte[] CompileTime;
    /// <summary>
    /// I1 marshals bool as a single byte. Without it, each bool would become a four-byte BOOL and
    /// every later offset would shift.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_UV;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_Color;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_Barcode;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_MSR;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_Display;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_ExtStatusLed;
    [MarshalAs(UnmanagedType.I1)]
    public bool Support_ExtBuzzer;

    public int Version;
    public int Number;
  }

  /// <summary>
  /// The four light flags are one byte each at offsets 0-3, and the four-byte Resolution follows at
  /// offset 4, for 8 bytes in all.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Pack = 1)]
  public struct TPSAScanSettings
  {
    [MarshalAs(UnmanagedType.I1)]
    [FieldOffset(0)]
    public bool ScanIRLight;
    [FieldOffset (1)]
    [MarshalAs(UnmanagedType.I1)]
    public bool ScanUvOnlyLight;
    [FieldOffset(2)]
    [MarshalAs(UnmanagedType.I1)]
    public bool ScanUV3Light;
    [FieldOffset(3)]
    [MarshalAs(UnmanagedType.I1)]
    public bool ScanVisibleLight;
    /// <summary>
    /// ScanResolution has uint as its underlying type, so this field is four bytes wide. Changing
    /// that type would change the native size.
    /// </summary>
    [FieldOffset(4)]
    public ScanResolution Resolution;
  }

  /// <summary>
  /// Six four-byte fields at offsets 0 to 20 give a 24-byte block. ScanLightFlags is int-sized and
  /// ScanResolution and ScanFlags are uint-sized, which is what keeps these offsets from
  /// overlapping.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Pack = 1)]
  public struct TPSAScanSettingsEx
  {
    [FieldOffset(0)]
    public ScanLightFlags ScanIRLight;
    [FieldOffset(4)]
    public ScanLightFlags ScanUvOnlyLight;
    [FieldOffset(8)]
    public ScanLightFlags ScanUV3Light;
    [FieldOffset(12)]
    public ScanLightFlags ScanVisibleLight;
    [FieldOffset(16)]
    public ScanResolution Resolution;
    [FieldOffset(20)]
    public ScanFlags ScanFlags;
  }

  /// <summary>
  /// This structure defines the settings for the Status LED.
  /// </summary>
  /// <remarks></remarks>
  [StructLayout(LayoutKind.Explicit, Pack = 1)]
  internal struct TPSAStatusLEDSettings
  {
    [FieldOffset(0)]
    [MarshalAs(UnmanagedType.I1)]
    public bool Enabled;
    /// <summary>
    /// The offsets 1 and 2 rely on LedColor and LedUsage being byte enums. A wider underlying type
    /// would overlap Usage and Duration.
    /// </summary>
    [FieldOffset(1)]
    public LedColor Color;
    [FieldOffset(2)]
    public LedUsage Usage;
    /// <summary>
    /// The uint fields start at odd offsets 3, 7 and 11, so they are unaligned. The struct is 15
    /// bytes long.
    /// </summary>
    [FieldOffset(3)]
    public uint Duration;
    [FieldOffset(7)]
    public uint HighTime;
    [FieldOffset(11)]
    public uint LowTime;
  }
 
  /// <summary>
  /// The explicit offsets fix Volume at 0 and the three ints at 1, 5 and 9 without padding, for 13
  /// bytes in all, even though Pack is not set.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  internal struct TPSABuzzerSettings2
  {
    [FieldOffset(0)]
    public byte Volume;
    [FieldOffset(1)]
    public int Duration;
    [FieldOffset(5)]
    public int HighTime;
    [FieldOffset(9)]
    public int LowTime;
  }

  #endregion


  #region enums

	/// <summary>
	/// This enumeration defines the device information.
	/// </summary>
	/// <remarks></remarks>
	[Flags]
  public enum DeviceInfoFlags : uint
  {
    /// <summary>
    /// None
    /// </summary>
    None = 0,

    /// <summary>
    /// Device supports UV light
    /// </summary>
    /// <remarks></remarks>
    UvLight = 1 << 0,

    /// <summary>
    /// Device supports color light sources
    /// </summary>
    /// <remarks></remarks>
    Color = 1 << 1,

    /// <summary>
    /// Device supports barcode scanning
    /// </summary>
    /// <remarks></remarks>
    Barcode = 1 << 2,

    /// <summary>
    /// Device supports MSR (machine readable zone).
    /// </summary>
    /// <remarks></remarks>
    Msr = 1 << 3,

    /// <summary>
    /// Device has a display
    /// </summary>
    /// <remarks></remarks>
    TextDisplay = 1 << 4,

    /// <summary>
    /// Device has a status LED
    /// </summary>
    /// <remarks></remarks>
    ExternalStatusLed = 1 << 5,

    /// <summary>
    /// Device has a buzzer
    /// </summary>
    /// <remarks></remarks>
    ExternalBuzzer = 1 << 6,

    /// <summary>
    /// Device has graphical display 
    /// </summary>
    /// <remarks></remarks>

    GraphicalDisplay = 1 << 7,

    /// <summary>
    /// Device has glare reduction
    /// </summary>
    GlareReduction = 1 << 9,

    /// <summary>
    /// Device has battery charge level
    /// </summary>
    BatteryChargeLevel = 1 << 10,

    /// <summary>
    /// Device has a real time clock
    /// </summary>
    RealTimeClock = 1 << 11,

    /// <summary>
    /// Device has document flip detection
    /// </summary>
    DocFlipHandling = 1 << 12,
  }

	public enum DeviceType : int
	{
    /// <remarks></remarks>
    Unknown = 0,
    /// <remarks></remarks>
    Gen3,
    /// <remarks></remarks>
    Gen4
	}

	public enum DeviceUpdateType : uint
	{
		Firmware        = 0x00000000,
		Configuration   = 0x00000001,
		/// <summary>
		/// This value exceeds the range of int, which is why the enum uses uint as its underlying
		/// type.
		/// </summary>
		Bootloader      = 0xF0000000,
	}

	public enum DocumentShape : int
	{
		NoClippingFound = 0,
		Id1 = 1,
		Id2 = 2,
		Id3 = 3,
		Unknown = 9999,
	}
	

	/// <summary>
	/// This enum defines a clipping of the document for colorized and UV images. All images are normalized by the CALREFEN algorithm.
	/// </summary>
	/// <remarks></remarks>
	public enum ImageClipping : int
  {
    /// <summary>
    /// No clipping.
    /// </summary>
    /// <remarks></remarks>
    None = 0,

    /// <summary>
    /// Document layout clipping: The images shows the complete document as it is scanned.
    /// </summary>
    /// <remarks></remarks>
    Document = 1,

    /// <summary>
    /// Face layout clipping: The image shows only the face part of the document if the document can be clipped learned from its layout.
    /// </summary>
    /// <remarks></remarks>
    Face = 2,

    /// <summary>
    /// MRZ layout clipping: The image shows only the MRZ part of the document if the document can be clipped learned from its layout.
    /// </summary>
    /// <remarks></remarks>
    Mrz = 3,
  }

  public enum ImageFileType : int
  {
    Raw = 0,
    Bmp = 1,
    Png = 2,
    Jpeg = 3,
    Ppm = 4,
  }


  public enum ImageOptimize : int
  {
    None = 0,

    Best = 1,
  }

  public enum LedColor : byte
  {
    Black = 0,
    Red = 1,
    Green = 2,
    Yellow = 3,
    Blue = 4,
    Purple = 5,
    Turquoise = 6,
    White = 7,
  }

  /// <summary>
  /// This structure defines the settings for the Status LED.
  /// </summary>
  /// <remarks></remarks>
  public struct LedSettings
  {
    /// <summary>
    /// Mirrors TPSAStatusLEDSettings, but with int timings in place of uint.
    /// </summary>
    public bool Enabled;
    public LedColor Color;
    public LedUsage Usage;
    public int Duration;
    public int HighTime;
    public int LowTime;
  }

  public enum LedUsage : byte
  {
    Permanent = 2,
    Flashing = 3,
  }

  public enum LightSource : int
  {
    Infrared = 0,
    Visible = 1,
    Ultraviolet = 2,
    UltravioletVisible = 3
  }

  public enum LogLevel : int
  {
    Off = 16,
    Fatal = 17,
    Error = 18,
    Warn = 19,
    Info = 20,
    Debug = 21,
    Trace = 22,
  }

	[Flags]
	public enum ScanLightFlags : int
	{
		None = 0,
		/// <summary>
		/// These are bit flags and can be combined. For example, Use | AmbientLightElimination
		/// equals 3.
		/// </summary>
		Use = 1 << 0,
		AmbientLightElimination = 1 << 1,
	}

	public enum ScanResolution : uint
	{
		Undefined = 0,
		Low = 1,
		Default = 2,
		Med3 = 3,
		Med4 = 4,
		High = 5,
	}

  public enum UvDullTestType : int
  {
    Document = 0,
    Mrz = 1,
    Face = 2,
  }

  public enum UvDullTestResult : int
  {
    Fail = 0,
    Success = 1,
    NotAvailable = 2,
  }

  #endregion

  #region delegates

  /// <summary>
  /// The delegate LogHandler is used for logging interface. 
  /// </summary>
  /// <param name="message">This parameter contains the message, which is tell by DLL. </param>
  /// <remarks></remarks>
  public delegate void LogHandler(string message);

  #endregion

  #region psa enums

  internal enum DebugLevel : int
  {
    None = 0,
    Notice = 1,
    System = 2,
    Error = 3,
  }

  /// <summary>
  /// Plugged has the value 0 and Unplugged the value 1, by declaration order.
  /// </summary>
  public enum PlugState : int
  {
    /// <summary>
    /// Indicates that the device is plugged.
    /// </summary>
    /// <remarks></remarks>
    Plugged,

    /// <summary>
    /// Indicates that the device is unplugged.
    /// </summary>
    /// <remarks></remarks>
    Unplugged
  }

  /// <summary>
  /// DLL property keys 
  /// </summary>
  public enum PropertyKey : uint
  {
    /// <summary>
    /// Zero marks an invalid key, so it is never a valid property to query.
    /// </summary>
    None = 0, /* invalid property key */

    DllCompileDate = 1,
    DllCompileTime = 2,
    DllVersionString = 3,
    ApiVersionString = 4,

    // device (general)

    DeviceVid = 20,
    DevicePid = 21,
    DeviceFirmwareDate = 22,
    DeviceFirmwareTime = 23,
    DeviceFirmwareVersionString = 24,
    DeviceFirmwareVersionMajor = 25,
    DeviceFirmwareVersionMinor = 26,
    DeviceBarcodeFirmwareRevisionInfo = 30,

    // Production information
    DeviceProductionId = 51,
    DeviceSerialNumber = 52,
    DevicePcbRevision = 53,
    DeviceIlluminationRevision = 54,
    DeviceIlluminationRevisionVerbose = 55,
    DeviceIlluminationGeneration = 56,
    DeviceIlluminationGenerationVerbose = 57,
    DeviceIlluminationVariant = 58,
    DeviceIlluminationVariantVerbose = 59,

    // device (features)

    DeviceSupportUvLight = 100,
    DeviceSupportColor = 101,
    DeviceSupportBarcode = 102,
    DeviceSupportMsr = 103,
    DeviceSupportTextDisplay = 104,
    DeviceSupportExternalStatusLed = 105,
    DeviceSupportExternalBuzzer = 106,
    DeviceSupportGraphicalDisplay = 107,
    DeviceSupportGlareReduction = 108,
    DeviceSupportBatteryChargeLevel = 109,
    DeviceSupportRealTimeClock = 110,
    DeviceSupportDocFlipHandling = 120,
    DeviceSupportBarcodeOnPc = 121,
    DeviceSupportRfid = 122,
  }

  internal enum RecognitionResult : int
  {
    NoErr = 0,
    FailedRecognition = 1,
    DocWithoutMrz = 2,
    DocRotation = 3,
    GoodRecognition = 4,
    ToManyRejections = 5,
    DocLayoutNotOK = 6,
    UnknownError = 99,
    /// <summary>
    /// NoDoc shares the value 1 with FailedRecognition, so the two compare equal, and converting 1
    /// to text may give either name.
    /// </summary>
    NoDoc = 1,
  }

  public enum Result : int
  {
    Success = 0,
    Fail = 1,
    Device_NotFound = 51,
    Device_NotConnected = 52,
    Device_AlreadyConnected = 53,
    Device_UnexpectedAnswer = 54,
    UnkownError = 99,
    Intf_InvalidBufferSize = 71,
    Intf_NotCalibrated = 72,
    Intf_InvalidArgument = 73,
    UnsupportedFunction = 98,
  }

  [Flags]
  public enum ScanFlags : uint
  {
    None = 0,
    ForceRawColors = 1 << 0,
    ForceCalrefenColors = 1 << 1,
    /// <summary>
    /// This flag uses bit 8 and leaves bits 2 to 7 free.
    /// </summary>
    MotionDetectionNegativeOnFail = 1 << 8,
  }

  internal enum TouchType : int
  {
    Up = 0,
    Down = 1,
  }

  internal enum WaitForDocMode : int
  {
    Auto = 0,
    Manual = 1,
  }

  #endregion

  #region internal api delegates

  /// <summary>
  /// The native side keeps only a function pointer. The managed delegate instance must stay
  /// referenced for as long as the driver may call it, or the garbage collector can collect it.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnBarcodePresent();

  /// <summary>
  /// LPStr marshals each string from a native ANSI, zero-terminated char pointer, and the strings
  /// are only read during the call.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnDebug(int Timestamp, [MarshalAs(UnmanagedType.LPStr)]string Thread, [MarshalAs(UnmanagedType.LPStr)]string Domain, int Level, [MarshalAs(UnmanagedType.LPStr)]string Function, [MarshalAs(UnmanagedType.LPStr)]string Message);

  /// <summary>
  /// I1 matches a one-byte native bool. True means the device was plugged in.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnDevicePlug([MarshalAs(UnmanagedType.I1)] bool PluggedIn);

  /// <summary>
  /// The argument is passed by reference, so the handler can write a WaitForDocMode value (0 Auto,
  /// 1 Manual) back to the driver.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnDocumentInsert(ref int WaitForDocMode);

  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnDocumentRemove();

  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnMsrPresent();

  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnOcrPresent();

  /// <summary>
  /// The coordinates arrive as float relative values, while TouchEventArgs stores
  /// Pair&lt;double&gt;, so a conversion is needed in between.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  internal delegate void TOnTouchDisplay(TouchType TouchDown, float RelativeX, float RelativeY);

  #endregion
}
