/*
 * Writes one BMP per file extension, containing the shell icon Windows shows for that extension.
 * Extensions come from a text file with one per line when a third argument is given, otherwise
 * from the HKEY_CLASSES_ROOT subkeys that start with a dot. Main checks the arguments, gathers the
 * list and creates the output directory if needed. It then passes each extension to
 * ShellIcons.GetIconForFile and saves the result through SaveIcon. A failure on one extension is
 * reported to stderr and skipped, and each saved extension's name goes to stdout.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Welsatia.ShellIcons;
using Microsoft.Win32;

namespace Welsatia.ShellIcons.IconGen
{
	class Program
	{
		static void DisplayUsage()
		{
			Console.Error.WriteLine("Usage: icongen.exe <outputdirectory> <large|small> [extensionfile]");
		}

		static void Main(string[] args)
		{
			string outputDirectory = null;
			string file = null;
			bool useLargeIcon = false;

			try
			{
				if (args.Length >= 2)
				{
					// Path.Combine returns args[0] unchanged when it is absolute, so both relative
					// and absolute output paths work.
					outputDirectory = Path.Combine(Directory.GetCurrentDirectory(), args[0]);

					string sizeString = args[1];

					// The size word is matched case-insensitively, so "LARGE" is accepted, and any
					// other word ends the program with nothing written.
					if (sizeString.Equals("large", StringComparison.InvariantCultureIgnoreCase))
					{
						useLargeIcon = true;
					}
					else if (sizeString.Equals("small", StringComparison.InvariantCultureIgnoreCase))
					{
						useLargeIcon = false;
					}
					else
					{
						Console.Error.WriteLine("Only allowed values are \"small\" and \"large\"");
						return;
					}

					// With exactly two arguments the file stays null, which selects the registry
					// scan below.
					if (args.Length == 3)
					{
						file = Path.Combine(Directory.GetCurrentDirectory(), args[2]);
					}
					else if (args.Length > 3)
					{
						DisplayUsage();
						return;
					}
				}
				else
				{
					DisplayUsage();
					return;
				}

				List<string> extensions = null;

				if (file != null)
				{
					extensions = GetExtensionsFromFile(file);
				}
				else
				{
					extensions = GetExtensionsFromRegistry();
				}

				Console.Error.WriteLine("Found {0} extensions", extensions.Count);

				Console.Error.WriteLine("Saving to {0}: ", outputDirectory);

				if (!Directory.Exists(outputDirectory))
				{
					Console.Error.WriteLine("Created directory.");
					Directory.CreateDirectory(outputDirectory);
				}

				int iconCount = 0;

				foreach (string extension in extensions)
				{
					try
					{
						// The container is disposed after saving, and an exception for one
						// extension is caught below so the loop moves on to the next.
						using (IconContainer icon = ShellIcons.GetIconForFile(extension, true, useLargeIcon))
						{
							SaveIcon(outputDirectory, extension, icon, useLargeIcon);
							iconCount++;
							Console.WriteLine(extension);
						}
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine("Failed to generate icon file for {0}: {1}", extension, ex.Message);
					}
				}
				Console.Error.WriteLine("Finished ({0} icons saved)", iconCount);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Error: " + ex.Message);
			}
		}

		public static void SaveIcon(string basePath, string extension, IconContainer icon, bool large)
		{
			// The leading dot is dropped, so ".txt" with large set becomes "txt_large.bmp" inside
			// basePath.
			if (extension.StartsWith("."))
			{
				extension = extension.Substring(1);
			}

			string path = Path.Combine(basePath, string.Format("{0}_{1}.bmp", extension, (large ? "large" : "small")));

			using (System.Drawing.Bitmap bmp = icon.Icon.ToBitmap())
			{
				bmp.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
			}
		}

		public static List<string> GetExtensionsFromFile(string path)
		{
            List<string> extensions = new List<string>();

            using (StreamReader sr = new StreamReader(path))
            {
                string line = null;

                while ((line = sr.ReadLine()) != null)
                {
                    // Blank lines are skipped and the rest trimmed, but duplicates are kept, so a
                    // repeated extension overwrites the same file.
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        extensions.Add(line.Trim());
                    }
                }
            }

			return extensions;
		}

		public static List<string> GetExtensionsFromRegistry()
		{
			List<string> result = new List<string>();

			RegistryKey key = Microsoft.Win32.Registry.ClassesRoot;

			string[] subkeys = key.GetSubKeyNames();

			foreach (string subkey in subkeys)
			{
				// Only subkey names beginning with a dot are kept, and other class names are
				// ignored.
				if (subkey.StartsWith("."))
				{
					result.Add(subkey.Trim());
				}
			}

			return result;
		}
	}
}
