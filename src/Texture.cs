using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace zalsafen
{
	/// <summary>
	/// 贴图，本质就是一个保存了像素值的二维数组。
	/// </summary>
	public class Texture
	{
		/// <summary>
		/// 贴图的宽度
		/// </summary>
		private int _width;

		/// <summary>
		/// 贴图的高度
		/// </summary>
		private int _height;

		/// <summary>
		/// 实际的贴图数据会放在这里
		/// </summary>
		private WriteableBitmap _wb;

		/// <summary>
		/// 实际的贴图数据会放在这里
		/// </summary>
		private int[] _data;

		/// <summary>
		/// 构造器
		/// </summary>
		/// <param name="width">贴图宽度</param>
		/// <param name="height">贴图高度</param>
		public Texture(int width, int height)
		{
			_width = width;
			_height = height;
            // Pixels are stored row by row, so (row, col) maps to index row * width + col.
            _data = new int[width * height];
        }

		/// <summary>
		/// 构造器
		/// </summary>
		public Texture(WriteableBitmap wb)
		{
			_height = wb.PixelHeight;
			_width = wb.PixelWidth;
            _wb = wb;
            // This shares the bitmap's own pixel array, so SetPixel writes straight into the
            // bitmap.
            _data = _wb.Pixels;
        }

		/// <summary>
		/// 获取贴图的宽度
		/// </summary>
		public int Width {
			get { return _width; }
		}

		/// <summary>
		/// 获取贴图的高度
		/// </summary>
		public int Height {
			get { return _height; }
		}

		/// <summary>
		/// 获取指定位置的整数像素值
		/// </summary>
		/// <param name="row">行</param>
		/// <param name="col">列</param>
		/// <returns>按照ARGB顺序组织数据的整数</returns>
		public int GetPixel(int row, int col)
		{
            // There is no bounds check. A column past the width reads from the next row, and
            // indexes outside the array throw.
            return _data[row * _width + col]; 
		}

		/// <summary>
		/// 获取指定位置的颜色值，以<see cref="System.Windows.Media.Color"/>形式返回。
		/// </summary>
		/// <param name="row">行</param>
		/// <param name="col">列</param>
		/// <returns>System.Windows.Media.Color对象</returns>
		public Color GetColor(int row, int col)
		{
			int tmp = GetPixel(row, col);
			return Color.FromArgb(
                    (Byte)((tmp >> 24) & 0xff),
                    (Byte)((tmp >> 16) & 0xff),
                    (Byte)((tmp >> 8) & 0xff),
                    (Byte)(tmp & 0xff)
               );
		}

		/// <summary>
		/// 在指定位置设置像素值
		/// </summary>
		/// <param name="row">行</param>
		/// <param name="col">列</param>
		/// <param name="red">红色</param>
		/// <param name="green">绿色</param>
		/// <param name="blue">蓝色</param>
		/// <param name="alpha">透明度</param>
		public void SetPixel(int row, int col, byte red, byte green, byte blue, byte alpha)
		{
            // Packs the bytes as ARGB in one int, with alpha in the top byte. An alpha of 128 or
            // more makes the int negative.
            _data[row * _width + col] = (alpha << 24) | (red << 16) | (green << 8) | blue;
        }

		/// <summary>
		/// 在指定位置设置一个颜色
		/// </summary>
		/// <param name="row">行</param>
		/// <param name="col">列</param>
		/// <param name="color">System.Windows.Media.Color对象</param>
		public void SetPixel(int row, int col, Color color)
		{
			this.SetPixel(row, col, color.R, color.G, color.B, color.A);
		}

		/// <summary>
		/// 获取贴图对应的WriteableBitmap对象
		/// </summary>
		public WriteableBitmap GetWriteableBitmap()
		{
			if (_wb == null)
				_wb = new WriteableBitmap(_width, _height);

            // When the texture wraps a bitmap, _data and _wb.Pixels are the same array, and the
            // copy onto itself changes nothing.
            _data.CopyTo(_wb.Pixels, 0);

			// Invalidate makes the bitmap redraw with the new pixels.
			_wb.Invalidate();
			
			return _wb;
		}

	}
}
