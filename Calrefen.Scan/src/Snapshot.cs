/*
 * Configures and triggers a snapshot on a Device by forwarding each setting through the parent's
 * native handle to ScanApiNative. Settings are applied per light through nested Light objects, and
 * Perform and Reset pass their native result to ApiException.AssertTrue. Most setters are
 * write-only, so there is no local copy of what was sent.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Calrefen.Scan
{
	public class Snapshot
	{
		/// <summary>
		/// Supplies the native handle for every call, including those made by the nested Light
		/// objects.
		/// </summary>
		internal Device parent;

		/// <summary>
		/// Holds the nested Snapshot.Light type, not the enum; the indexes follow the constructor's
		/// insertion order.
		/// </summary>
		private List<Light> lights;

		public List<Light> Lights { get { return lights; } }
		/// <summary>
		/// Indexes 0 to 2 match the Infrared, Visible, Ultraviolet order added in the constructor.
		/// </summary>
		public Light Infrared { get { return lights[0]; } }
		public Light Visible { get { return lights[1]; } }
		public Light Ultraviolet { get { return lights[2]; } }

		// WriteOnly properties
		public Resolution Resolution { set { ScanApiNative.DeviceSnapshotSetScale(parent.handle, (uint)value); } }
		/// <summary>
		/// Maps Bmp to 1, Jpeg to 2 and Png to 4; any other format falls back to 1, the same code
		/// as Bmp.
		/// </summary>
		public ImageFormat ImageFormat { set {
				if (value == ImageFormat.Bmp)
					ScanApiNative.DeviceSnapshotSetFormat( parent.handle, 1u);
				else if (value == ImageFormat.Jpeg)
					ScanApiNative.DeviceSnapshotSetFormat( parent.handle, 2u);
				else if (value == ImageFormat.Png)
					ScanApiNative.DeviceSnapshotSetFormat(parent.handle, 4u);
				else
					ScanApiNative.DeviceSnapshotSetFormat(parent.handle, 1u);
			}
		}
		public int JpegQuality { set { ScanApiNative.DeviceSnapshotSetJpegQuality(parent.handle, value); } }

		// Functions
		public void Perform() { ApiException.AssertTrue(ScanApiNative.DeviceSnapshotRequest(parent.handle)); }
		public void Reset() { ApiException.AssertTrue(ScanApiNative.DeviceSnapshotReset(parent.handle)); }

		/// <summary>
		/// Builds exactly three lights, leaving out Reserved3 and Reserved4, then sets format code
		/// 1 as the default.
		/// </summary>
		internal Snapshot(Device theParent)
		{
			parent = theParent;
			lights = new List<Light>();
			lights.Add(new Light(this, Calrefen.Scan.Light.Infrared));
			lights.Add(new Light(this, Calrefen.Scan.Light.Visible));
			lights.Add(new Light(this, Calrefen.Scan.Light.Ultraviolet));

			ApiException.AssertTrue(ScanApiNative.DeviceSnapshotSetFormat(parent.handle, 1u));
		}

		#region Helper Classes

		/// <summary>
		/// Shares its name with the Calrefen.Scan.Light enum, so the enum must be written fully
		/// qualified inside Snapshot.
		/// </summary>
		public class Light
		{
			private Snapshot parent;
			private Calrefen.Scan.Light light;

			// Properties
			public Boolean Enabled { set { ScanApiNative.DeviceSnapshotSetLight(parent.parent.handle, (uint)light, (uint)(value ? 1 : 0)); } }
			public ScanFlags Flags
			{
				get { return (ScanFlags)ScanApiNative.DeviceSnapshotGetLightFlags(parent.parent.handle, (uint)light); }
				set { ScanApiNative.DeviceSnapshotSetLightFlags(parent.parent.handle, (uint)light, (uint)value); }
			}
			public double ShutterWidthFactor
			{
				get { return ScanApiNative.DeviceSnapshotGetLightShutterWidthFactor(parent.parent.handle, (uint)light); }
				set { ScanApiNative.DeviceSnapshotSetLightShutterWidthFactor(parent.parent.handle, (uint)light, value); }
			}

			// Functions
			public void SetClipping(Clipping clipping, bool active = true)
			{
				ScanFlags flags = ScanFlags.None;
				flags = this.Flags;
				if (active)
				{
					switch (clipping)
					{
						case Clipping.Document:
							flags |= ScanFlags.DocumentClipping;
							break;
						case Clipping.Face:
							flags |= ScanFlags.FaceClipping;
							break;
						case Clipping.MrzRegion:
							flags |= ScanFlags.MrzRegionClipping;
							break;
					}
				}
				else
				{
					switch (clipping)
					{
						case Clipping.Document:
							flags &= ~(ScanFlags.DocumentClipping);
							break;
						case Clipping.Face:
							flags &= ~(ScanFlags.FaceClipping);
							break;
						case Clipping.MrzRegion:
							flags &= ~(ScanFlags.MrzRegionClipping);
							break;
					}
				}
				this.Flags = flags;
			}

			/// <summary>
			/// Reads the flags from the device each time; it returns true for Clipping.None or any
			/// value not listed in the switch.
			/// </summary>
			public bool GetClipping(Clipping clipping)
			{
				ScanFlags flags = ScanFlags.None;
				flags = this.Flags;
				switch (clipping)
				{
					case Clipping.Document:
						return (flags & ScanFlags.DocumentClipping) != 0;
					case Clipping.Face:
						return (flags & ScanFlags.FaceClipping) != 0;
					case Clipping.MrzRegion:
						return (flags & ScanFlags.MrzRegionClipping) != 0;
				}
				return true;
			}

			// Constructor
			internal Light(Snapshot theParent, Calrefen.Scan.Light theLight)
			{
				parent = theParent;
				light = theLight;
			}
		}

		#endregion
	}
}
