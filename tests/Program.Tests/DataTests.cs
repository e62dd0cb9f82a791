using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Program.Tests
{
	/// 起動時のデータ読み込み (BootForm.Load: レコード 0 の jar の 1 行を 1 件のデータに)
	public class DataTests
	{
		private static string[] JarLines(string name)
		{
			using (ZipArchive jar = ZipFile.OpenRead(Path.Combine(AppContext.BaseDirectory, "res", "1", "0.dat")))
			using (StreamReader r = new StreamReader(jar.GetEntry(name).Open())) {
				return r.ReadToEnd().Split('\n').Where(l => l.Length > 0).ToArray();
			}
		}

		[Fact]
		public void ItemLineLoadsThroughStringArrayStream()
		{
			string line = JarLines("item.txt")[0];
			data.ItemData item = new data.ItemData();
			item.Load(new ext.util.StringArrayStream(line));
			string[] f = line.Split('\t');
			Assert.Equal(int.Parse(f[0]), item.id_);
			Assert.Equal(f[1], item.name_);
			Assert.Equal(int.Parse(f[3]), item.type_);
			Assert.Equal(f[f.Length - 3], item.explain_);
		}

		[Fact]
		public void BootLoadsEveryDataFileAndShowsStations()
		{
			string output = PlayerRun.Run(PlayerRun.BOOT + "tap 100 212\nuntil 決定\nscreen\n");
			Assert.Contains("みどり駅", output);		// map.txt の 1 行目
			Assert.DoesNotContain("読み込みに失敗しました", output);
		}

		[Fact]
		public void MalformedDataLineTakesBootErrorPath()
		{
			string dir = PlayerRun.PlayerWith(("item.txt", t => "0\tモップ\tたくさん\n"));
			string output = PlayerRun.Run("frames 400\nscreen\n", null, dir);
			Assert.Contains("読み込みに失敗しました", output);
			Assert.DoesNotContain("スタート", output);
		}
	}
}
