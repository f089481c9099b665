/*
 * Turns a file's shell icon into a managed Icon by drawing it into GDI bitmaps and writing them
 * out as a one-image .ico byte stream. GetSmallIconEx and GetLargeIconEx get the icon handle from
 * SHGetFileInfo, pass it to GetIcon for 16x16 or 32x32 bytes, build the Icon from those bytes and
 * then destroy the handle. GetIcon draws the color image into an 8-bit DIB and the mask into a
 * 1-bit DIB through one memory DC, writing header, palette, pixels and mask in that order. The
 * GetDC and SelectObject wrappers throw rather than return zero handles.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
namespace CymeDex{

	//======================================================
  public class IconEx {
		/// <summary>
		/// Stores the path only; nothing touches the file until an icon is requested.
		/// </summary>
		public IconEx(string FileName)
		{
			m_fileName = FileName;
		}
		//DEFINES
		public const int INVALID_HANDLE_VALUE = -1;
		private const int DEFAULT_PALETTE = 15;
		private const uint SHGFI_ICON = 0x000000100;     
		private const uint SHGFI_LARGEICON = 0x000000000;
		private const uint SHGFI_SMALLICON = 0x000000001;
		//GDI API FUNCTIONS START
		[DllImport("coredll", EntryPoint="ExtractIconEx")]
			private static extern IntPtr ExtractIconEx (string lpszFile, int nIconIndex, out IntPtr phiconLarge, out IntPtr phiconSmall, uint nIcons);
		[DllImport("coredll", EntryPoint="DestroyIcon")]
			private static extern bool DestroyIcon (IntPtr hIcon);
		[DllImport("coredll", EntryPoint="DeleteObject")]
			private static extern bool DeleteObject (IntPtr hGdiObj);
		[DllImport("coredll", EntryPoint="DeleteDC")]
			private static extern bool DeleteDC (IntPtr hDC);
		[DllImport("coredll", EntryPoint="ReleaseDC")]
			private static extern bool ReleaseDC (IntPtr hWnd, IntPtr hDC);
		[DllImport("coredll", EntryPoint="GetObject")]
			private static extern int GetObject (IntPtr hObj, int cb, BITMAP bi);
		[DllImport("coredll", EntryPoint="DrawIconEx")]
			private static extern bool DrawIconEx (IntPtr hdc, int xLeft, int yTop, IntPtr hIcon, int cxWidth, int cyWidth, uint istepIfAniCur, int hbrFlickerFreeDraw, DI_Flags diFlags);
		[DllImport("coredll", EntryPoint="CreateDIBSection")]
			private static extern IntPtr CreateDIBSection(System.IntPtr hdc, BITMAPINFOHEADER pbmi, uint iUsage, out System.IntPtr ppvBits, IntPtr hSection, uint dwOffset);
		[DllImport("coredll", EntryPoint="GetStockObject")]
			private static extern IntPtr GetStockObject(int fnObject);
		[DllImport("coredll", EntryPoint="CreateCompatibleBitmap")]
			private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);
		[DllImport("coredll", EntryPoint="CreateCompatibleDC")]
			private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("coredll", EntryPoint="GetPaletteEntries")]
			private static extern uint GetPaletteEntries(IntPtr hpal, uint iStartIndex, uint nEntries, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst=256)] int[] lppe);
		[DllImport("coredll", EntryPoint="GetSystemPaletteEntries")]
			private static extern uint GetSystemPaletteEntries(IntPtr hdc, uint iStartIndex, uint nEntries, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst=256)] int[] lppe);
		/// <summary>
		/// The byte buffer stands in for SHFILEINFO, whose first field is the icon handle, read
		/// back from offset 0.
		/// </summary>
		[DllImport("coredll", EntryPoint="SHGetFileInfo")]
			static extern uint SHGetFileInfo (string pszPath, uint dwFileAttributes, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst=692)] byte[] psfi, uint cbFileInfo, uint uFlags);
		[DllImport("coredll", EntryPoint="GetDC", SetLastError=true)]
			static extern IntPtr GetDCCE (IntPtr hWnd);
		[DllImport("coredll.dll", EntryPoint="SelectObject", SetLastError=true)]
			static extern IntPtr SelectObjectCE(IntPtr hdc, IntPtr hgdiobj);
		//GDI API FUNCTIONS END

        public class MyFileInfo
        {


            private FileInfo m_fi;

            public string FullName
            {
                get { return m_fi.FullName; }
            }

            public string Name
            {
                get { return m_fi.Name; }
            }



            public MyFileInfo(string sFile)
            {
                m_fi = new FileInfo(sFile);



            }

            public override string ToString()
            {
                return m_fi.Name;
            }

        }



		/// <summary>
		/// SHGFI_ICON with SHGFI_SMALLICON asks for the small icon handle, read as a 32-bit value
		/// from the buffer start. The handle can be destroyed right after because the Icon is built
		/// from the returned bytes, not from the handle.
		/// </summary>
		public Icon GetSmallIconEx()
		{
			MyFileInfo sfi = new MyFileInfo (m_fileName);
			byte[] FileInfoByteArray = new byte[692];
			SHGetFileInfo(sfi.FullName, 0, FileInfoByteArray, (uint)FileInfoByteArray.Length, SHGFI_ICON | SHGFI_SMALLICON);

			IntPtr IconPtr = new System.IntPtr (System.BitConverter.ToInt32(FileInfoByteArray, 0));
			// GetIcon is passed false, so the small icon is rendered at 16x16, the size the shell hands it.
			Icon SentIcon = new Icon (new System.IO.MemoryStream(GetIcon (IconPtr, false)));
			DestroyIcon (IconPtr);
			
			return SentIcon;
		}

	   public Icon GetLargeIconEx()
		{
		    MyFileInfo sfi = new MyFileInfo(m_fileName);
		    byte[] FileInfoByteArray = new byte[692];
			// SHGFI_LARGEICON is zero, so SHGFI_ICON alone selects the large icon, which GetIcon
			// renders at 32x32.
			SHGetFileInfo(sfi.FullName, 0, FileInfoByteArray, (uint)FileInfoByteArray.Length, SHGFI_ICON);

			IntPtr IconPtr = new System.IntPtr (System.BitConverter.ToInt32(FileInfoByteArray, 0));
			Icon SentIcon = new Icon (new System.IO.MemoryStream(GetIcon (IconPtr, true)));
			DestroyIcon (IconPtr);
			
			return SentIcon;
		}

		/// <summary>
		/// Returns a complete .ico image: a 6-byte header, a 16-byte directory entry, a 40-byte
		/// BITMAPINFOHEADER, 4 bytes per palette color, then the color pixels and the mask. The
		/// pixels start at offset 6 + 16 = 22.
		/// </summary>
		private byte[] GetIcon(IntPtr hIcon, bool bLarge)
		{
			MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            IntPtr hDC = IconEx.GetDC(IntPtr.Zero);
            
			int WIDTH = bLarge ? 32 : 16;
			int HEIGHT = bLarge ? 32 : 16;

            // create an 8-bit DIB to draw the icon image
            BITMAPINFOHEADER bmi = new BITMAPINFOHEADER();
            bmi.biCompression = 0;
            bmi.biHeight = HEIGHT;
            bmi.biWidth = WIDTH;
            bmi.biSize = (uint) System.Runtime.InteropServices.Marshal.SizeOf(typeof(BITMAPINFOHEADER));
            // Planes and bit count share one uint as two 16-bit words: the low word is 1 plane and
            // the high word 8 bits per pixel, matching the native header layout.
            bmi.biPlanesAndBitcount = (8 << 16) | 1;
            // Rows round up to a multiple of 4 bytes: 16 px * 8 bits = 128, plus 31 masked back to
            // 128, divided by 8 gives 16 bytes, and 16 rows give 256. For 32x32 the result is 32 *
            // 32 = 1024.
            bmi.biSizeImage = (uint)((((WIDTH * 8 + 31) & ~31) >> 3) * HEIGHT);
            bmi.biXPelsPerMeter = 2834;
            bmi.biYPelsPerMeter = 2834;

            IntPtr pBits;
            // pBits receives the DIB's pixel memory, which is copied out after drawing.
            IntPtr hDib = CreateDIBSection(hDC, bmi, 1 , out pBits, IntPtr.Zero, 0);

            // create a memory DC for the DIB that the icon can draw onto
            IntPtr hDCMem = CreateCompatibleDC(hDC);
            IntPtr hOld = SelectObject (hDCMem, hDib);
            
			// Zero width and height let DrawIconEx use the icon's own size; DI_IMAGE draws only
			// the color part.
			DrawIconEx(hDCMem, 0, 0, hIcon, 0, 0, 0, 0, DI_Flags.DI_IMAGE);            
            // The previous bitmap is put back so hDib is no longer selected when it is read and
            // later deleted.
            SelectObject(hDCMem, hOld);
			
			//We are going to write single icon into an ico file
			bw.Write ((short) 0);
            bw.Write((short) 1);
            bw.Write((short) 1);
            bw.Write((byte)WIDTH);
            bw.Write((byte)HEIGHT);
            bw.Write((byte)0);
            bw.Write((byte)0);
            bw.Write((ushort)1);
            bw.Write((ushort)8);
				 
            // This is 14: the 6-byte header plus the first 8 bytes of the entry, which is where
            // the size field is patched at the end.
            int lengthStreamHeader = (int)ms.Position;
                
            // Starts at the header size, then grows by palette, pixels and mask to become the
            // entry's byte count.
            int Length = Marshal.SizeOf (typeof(BITMAPINFOHEADER));
				
			//write a zero wheresoever the data of the size will be later
            bw.Write (0);
            //write where the icon data starts
            bw.Write(lengthStreamHeader + 4 + 4);

            //....................................................
            // Write palette obtained into stream
            //....................................................
            int[] Palette = new int[256];
            IntPtr hPalette=GetStockObject (DEFAULT_PALETTE);
            // The number of entries returned serves as biClrUsed, as the palette length written
            // and in the byte count.
            uint ColorCount = GetPaletteEntries (hPalette, 0, 256, Palette);
            Length += (int) ColorCount * 4;
			
            bw.Write (bmi.biSize);
            bw.Write (bmi.biWidth);
            //biHeight covers both the image and the AND mask
            bw.Write (bmi.biHeight * 2);
            bw.Write (bmi.biPlanesAndBitcount);
            bw.Write (bmi.biCompression);
            bw.Write (bmi.biSizeImage);
            bw.Write (bmi.biXPelsPerMeter);
            bw.Write (bmi.biYPelsPerMeter);
            bw.Write (ColorCount);
            bw.Write (0);

            // A PALETTEENTRY holds red, green, blue and flags from the low byte up, so writing
            // bits 16, 8 and 0 emits blue, green, red and zero, the RGBQUAD order.
            for (int i=0; i < ColorCount; i++) 
            {
                bw.Write((byte) ((Palette[i]>>16)&0xFF));
                bw.Write((byte) ((Palette[i]>>8)&0xFF));
                bw.Write((byte) ((Palette[i])&0xFF));
                bw.Write((byte)0);
                
            }
				
			// Write image data
            byte[] bits = new byte[bmi.biSizeImage];            
            Marshal.Copy(pBits, bits, 0, (int)bmi.biSizeImage);
            bw.Write(bits, 0, (int)bmi.biSizeImage);
            Length += (int)bmi.biSizeImage;
            
            // create the monochrome (1-bpp) DIB section for the mask
            bmi.biPlanesAndBitcount = (1 << 16) | 1;   
            // Mask rows are 1 bit per pixel padded to 4 bytes: 16 + 31 masked to 32 bits gives 4
            // bytes, and 16 rows give 64. A 32-pixel row also fits in 4 bytes, so 32 rows give
            // 128.
            bmi.biSizeImage = (uint)((((WIDTH + 31) & ~31) >> 3) * HEIGHT);

            IntPtr hDInv = CreateDIBSection(hDC, bmi, 0, out pBits,IntPtr.Zero, 0);
            hOld = SelectObject (hDCMem, hDInv);
            
			DrawIconEx(hDCMem, 0, 0, hIcon, 0, 0, 0, 0, DI_Flags.DI_MASK);
            
            SelectObject (hDCMem, hOld);
            bits = new byte[bmi.biSizeImage];
            Marshal.Copy (pBits, bits, 0, (int)bmi.biSizeImage);
            bw.Write (bits, 0, (int) bmi.biSizeImage);
            Length += (int)bmi.biSizeImage;
			
			//Write the size of image data (BITMAPINFOHEADER + Image data + Mask data)
            bw.BaseStream.Position = lengthStreamHeader;            
            bw.Write(Length);
			           

            // clean up GDI objects because icons are too precious to waste          
            DeleteObject(hDib);
            DeleteObject(hDInv);
            DeleteDC(hDCMem);
            ReleaseDC(IntPtr.Zero, hDC);           

            byte[] IconData = ms.ToArray();  
           
            return IconData;
		}
		//------------------------------start marshal structs
		private struct ICONINFO {
			public uint fIcon;
			public uint xHotspot, yHotspot;	
			public IntPtr hbmMask, hbmColor;
		}
		
		private class BITMAP {
			public int bmType, bmWidth, bmHeight, bmWidthBytes;
			public short bmPlanes, bmBitsPixel;
			private IntPtr bmBits;
		}
		private class ICONDIR1 
		{
			private short idReserved, idType, idCount;
			private byte bWidth, bHeight, bColorCount, bReserved;
			private short wPlanes, wBitCount;
			private uint dwBytesInRes, dwImageOffset;
		}

		/// <summary>
		/// Sequential layout keeps the fields in native order, so Marshal.SizeOf gives 40 and
		/// CreateDIBSection reads them as a native header.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class BITMAPINFOHEADER
		{			
			public uint biSize;
			public int biWidth;
			public int biHeight;
			public uint biPlanesAndBitcount;
			public uint biCompression;
			public uint biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
		}     
		//--------------------------------end marshal structs
		
		public enum DI_Flags
        {
            DI_MASK = 0x0001,
            DI_IMAGE = 0x0002,
            DI_NORMAL = 0x0003,
        }		
		private String m_fileName;

		/// <summary>
		/// Turns a failed screen DC into an exception instead of a zero handle passed on to
		/// CreateCompatibleDC.
		/// </summary>
		public static IntPtr GetDC(IntPtr hWnd )     
        {             
			IntPtr hdc = GetDCCE(hWnd);
			if (hdc == IntPtr.Zero)
				throw new System.Exception("Failed to get DC.");         
			return hdc;     
		}
		/// <summary>
		/// Validates both handles first and treats a zero return as failure; GetIcon uses the
		/// returned object to restore the DC afterwards.
		/// </summary>
		public static IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj)     
        {        
			// verify handles...         
			CheckHandle (hdc);
			CheckHandle (hgdiobj);
            IntPtr hresult = SelectObjectCE(hdc, hgdiobj);
			if (hresult == IntPtr.Zero)
				throw new System.Exception("Failed. Selected object is not a region.");
			return hresult;
		}
		/// <summary>
		/// Rejects zero and INVALID_HANDLE_VALUE (-1).
		/// </summary>
		internal static void CheckHandle(IntPtr hPtr) 
        {     
			// if handle is null or invalid, throw exception         
			if (hPtr == IntPtr.Zero || (int)hPtr == INVALID_HANDLE_VALUE )
				throw new System.Exception("Invalid Handle Value");
		}
	}


}
