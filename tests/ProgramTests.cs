/*
 * Runs the program's entry point in-process with the given arguments, captures what it writes to
 * Console's error writer, and checks the bitmaps it leaves in a random temporary directory, which
 * Dispose deletes after each test.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace Welsatia.ShellIcons.IconGen.Tests
{
	// One class, so that no two tests swap Console's error writer at the same time.
	public class ProgramTests : IDisposable
	{
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public void Dispose()
		{
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
		}

		string Run(params string[] args)
		{
			StringWriter error = new StringWriter();
			Console.SetError(error);
			// The argument array is wrapped in an object array because Invoke takes Main's
			// parameters as a list.
			typeof(IconContainer).Assembly.EntryPoint.Invoke(null, new object[] { args });
			return error.ToString();
		}

		static void AssertIcons(string output, int size, params string[] names)
		{
			string[] files = Directory.GetFiles(output);
			// Sorting makes the check independent of directory order, so names must be passed in
			// sorted order.
			Array.Sort(files);
			Assert.Equal(Array.ConvertAll(names, name => Path.Combine(output, name)), files);
			foreach (string file in files)
			{
				using (Bitmap bmp = new Bitmap(file))
				{
					Assert.Equal(size, bmp.Width);
					Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, bmp.RawFormat);
				}
			}
		}

		[Fact]
		public void SavesAnIconForEachExtensionInTheList()
		{
			Directory.CreateDirectory(dir);
			string list = Path.Combine(dir, "exts.txt");
			// Dotted and undotted entries both yield a file named without the dot; the blank line
			// yields nothing, and the slash entry fails.
			File.WriteAllLines(list, new[] { ".txt", "doc", "   ", "no/such" });

			string error = Run(Path.Combine(dir, "out"), "large", list);

			AssertIcons(Path.Combine(dir, "out"), 32, "doc_large.bmp", "txt_large.bmp");
			Assert.Contains("Failed to generate icon file for no/such", error);
			Assert.Contains("Finished (2 icons saved)", error);
		}

		[Fact]
		public void SavesAnIconForEachExtensionInClassesRoot()
		{
			Directory.CreateDirectory(Path.Combine(dir, "ClassesRoot", ".abc"));
			Directory.CreateDirectory(Path.Combine(dir, "ClassesRoot", "abcfile"));
			// Points Mono's registry at the fake ClassesRoot tree; only the dotted key gives an
			// icon.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);

			Run(Path.Combine(dir, "out"), "small");

			AssertIcons(Path.Combine(dir, "out"), 16, "abc_small.bmp");
		}

		[Fact]
		public void RejectsWrongArguments()
		{
			Assert.Contains("Usage:", Run("out"));
			Assert.Contains("Usage:", Run("out", "large", "exts.txt", "more"));
			Assert.Contains("Only allowed values are \"small\" and \"large\"", Run("out", "medium"));
		}
	}
}
