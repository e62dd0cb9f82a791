namespace ext.util
{
	using JInteger = java.lang.JInteger;
	using JLong = java.lang.JLong;
	using JShort = java.lang.JShort;
	using StringUtil = kairo.unity.util.StringUtil;

	// 配列に格納された文字列スタック処理用クラス
	public class StringArrayStream
	{
		private string[] stream_;
		private int pos_;

		public StringArrayStream(string str)
		{
			Init(str, "\t");
		}

		public StringArrayStream(string str, string split)
		{
			Init(str, split);
		}
	
		/// 初期化処理<br>
		/// str 分解用データ<br>
		/// split 判定文字列<br>
		public void Init(string str, string split)
		{
			stream_ = StringUtil.Split(str, split, false, false, false);
			pos_ = 0;
		}

		/// <summary>
		/// ストリームを閉じる。
		/// </summary>
		public void Close()
		{
			stream_ = null;
			pos_ = 0;
		}

		/// <summary>
		/// ストリームを１つ分進める。
		/// </summary>
		public void skip()
		{
			pos_++;
		}

		/// <summary>
		/// ストリームから String を読み込む。
		/// </summary>
		/// <returns> String 型の値。 </returns>
		public string GetString()
		{
			return stream_[pos_++];
		}

		/// <summary>
		/// ストリームから byte を読み込む。
		/// </summary>
		/// <returns> byte 型の値。 </returns>
		public sbyte GetByte()
		{
			return (sbyte)JInteger.ParseInt(stream_[pos_++]);
		}


		/// <summary>
		/// ストリームから int を読み込む。
		/// </summary>
		/// <returns> int 型の値。 </returns>
		public int GetInt()
		{
			return JInteger.ParseInt(stream_[pos_++]);
		}

		/// <summary>
		/// ストリームから short を読み込む。
		/// </summary>
		/// <returns> short 型の値。 </returns>
		public short GetShort()
		{
			return JShort.ParseShort(stream_[pos_++]);
		}

		/// <summary>
		/// ストリームから long を読み込む。
		/// </summary>
		/// <returns> long 型の値。 </returns>
		public long GetLong()
		{
			return JLong.ParseLong(stream_[pos_++]);
		}

		/// <summary>
		/// ストリームから boolean を読み込む。
		/// </summary>
		/// <returns> boolean 型の値。 </returns>
		public bool GetBool()
		{
			return GetByte() == 0;
		}

		/// <summary>
		/// ストリームから byte[] 型の値を読み込む。
		/// </summary>
		/// <returns> byte[] 型の値。 </returns>
		public byte[] GetByteArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			byte[] array = new byte[size];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = (byte)GetByte();
			}
			return array;
		}

		/// <summary>
		/// ストリームから int[] 型の値を読み込む。
		/// </summary>
		/// <returns> int[] 型の値。 </returns>
		public int[] GetIntArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			int[] array = new int[size];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = GetInt();
			}
			return array;
		}

		/// <summary>
		/// ストリームから int[][] 型の値を読み込む。
		/// </summary>
		/// <returns> int[][] 型の値。 </returns>
		public int[][] GetIntDoubleArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			int[][] array = new int[size][];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = new int[GetInt()];
				for(int j = 0; j < array[i].Length; j++)
				{
					array[i][j] = GetInt();
				}
			}
			return array;
		}

		/// <summary>
		/// ストリームから int[][][] 型の値を読み込む。
		/// </summary>
		/// <returns> int[][][] 型の値。 </returns>
		public int[][][] GetIntTripleArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			int[][][] array = new int[size][][];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = new int[GetInt()][];
				for(int j = 0; j < array[i].Length; j++)
				{
					array[i][j] = new int[GetInt()];
					for(int k = 0; k < array[i][j].Length; k++)
					{
						array[i][j][k] = GetInt();
					}
				}
			}
			return array;
		}

		/// <summary>
		/// ストリームから String[] 型の値を読み込む。
		/// </summary>
		/// <returns> String[] 型の値。 </returns>
		public string[] GetStringArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			string[] array = new string[size];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = GetString();
			}
			return array;
		}

		/// <summary>
		/// ストリームから short[] 型の値を読み込む。
		/// </summary>
		/// <returns> short[] 型の値。 </returns>
		public short[] GetShortArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			short[] array = new short[size];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = GetShort();
			}
			return array;
		}

		/// <summary>
		/// ストリームから short[][] 型の値を読み込む。
		/// </summary>
		/// <returns> short[][] 型の値。 </returns>
		public short[][] GetShortDoubleArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			short[][] array = new short[size][];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = new short[GetInt()];
				for(int j = 0; j < array[i].Length; j++)
				{
					array[i][j] = GetShort();
				}
			}
			return array;
		}

		/// <summary>
		/// ストリームから long[][] 型の値を読み込む。
		/// </summary>
		/// <returns> long[][] 型の値。 </returns>
		public long[][] GetLongDoubleArray()
		{
			int size = GetInt();
			if(size < 0)
			{//nullのデータ
				return null;
			}
			long[][] array = new long[size][];
			for(int i = 0; i < array.Length; i++)
			{
				array[i] = new long[GetInt()];
				for(int j = 0; j < array[i].Length; j++)
				{
					array[i][j] = GetLong();
				}
			}
			return array;
		}
	}
}
