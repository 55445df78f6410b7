/*
 * Unpacks an encrypted project archive into a new temporary folder and, on success, points the
 * settings' input file at a fixed file name inside that folder. UnpackInputFile creates the
 * folder, then DoUnzip extracts each entry after IsInsideFolder confirms that the entry's resolved
 * path stays under the folder. Failures are not thrown to the caller; they are added to the shared
 * error list and the result is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;

using Ionic.Zip;

using SyvoVo.Converter;

/// <summary> Einige Methoden zum auspcken von
/// verschlüsselten Zip-Dateien.
/// </summary>
///
internal sealed class ProjectUnpacker {

	private static readonly ILog mLog = LogManager.GetLogger(typeof(ProjectUnpacker));

	#region Static Methods

	// Liefert true wenn erfolgreich unzipped wurde
	internal static bool UnpackInputFile(Settings pSettings, IList<ConverterError> pErrors) {

		bool ret = false;

		if (mLog.IsInfoEnabled) {
			mLog.Info("\r\nUnzipping (Encrypted?): " + pSettings.InputFile.FullName + "\r\n");
		}

		string targetDirName = CreateTmpUnzippingFolder(pErrors);
		// An empty name means no folder path was produced, so unzipping is skipped and false is
		// returned.
		if (!string.IsNullOrEmpty(targetDirName)) {

			// Das Format vom Navigator-Projekt Dateien ist normales Zip (inkl. Verschlüsselung)
			if (DoUnzip(pSettings.InputFile.FullName, targetDirName, pErrors)) {

				FileInfo InputFile = new FileInfo(Path.Combine(targetDirName, StringResources.GetString(48003177)));

				// The input file is replaced only after a successful extraction, so later steps
				// read the extracted file instead of the archive.
				pSettings.InputFile = InputFile;

				ret = true;
			}
		}

		return ret;
	}

	private static string CreateTmpUnzippingFolder(IList<ConverterError> pErrors) {

		string tmpPath = string.Empty;
		string tmpDir = Path.GetTempPath();
		string guid = string.Empty;

		try {

			// Draws new GUIDs while a file of that name already exists in the temp directory.
			do {

				guid = Guid.NewGuid().ToString();
				tmpPath = Path.Combine(tmpDir, guid);

			} while (File.Exists(tmpPath));

			Directory.CreateDirectory(tmpPath);

		} catch (Exception e) {
			pErrors.Add(new ConverterError(ConverterError.ERROR_WHILE_CREATING_TEMPORY_DIRECTORY, e));
		}

		if (mLog.IsInfoEnabled) {
			mLog.Info("Unzipping, Temporary path is " + tmpPath + "\r\n");
		}

		return tmpPath;
	}

	/// <summary>Entpackt die angegebene ZipDatei in den angebenenen Ordner
	/// </summary>
	private static bool DoUnzip(string pZipFilePath, string pTargetFolderPath
							   , IList<ConverterError> pErrors) {
		bool ret = false;

		try {
			using (ZipFile zip = ZipFile.Read(pZipFilePath))
			{

				foreach (ZipEntry e in zip) {
					// Only AES-256 entries are extracted with the fixed password. Any other
					// non-directory entry throws BadPasswordException, which is reported as "not a
					// project file" rather than as a generic unzip error. Unencrypted directory
					// entries are skipped.
					if (e.Encryption == EncryptionAlgorithm.WinZipAes256) {
					// The check runs before extraction, so an entry such as "../x" never writes
					// outside the target folder. The IOException is reported as a generic unzip
					// error.
					if (!IsInsideFolder(pTargetFolderPath, e.FileName)) {
						throw new IOException("Zip entry '" + e.FileName + "' lies outside of the target folder.");
					}
					e.Password = StringResources.GetString(48003150);
					e.Extract(pTargetFolderPath, ExtractExistingFileAction.OverwriteSilently); // also overrites folder / files
					} else if (!e.IsDirectory) {
						throw new BadPasswordException();
					}
				}

			}

			// Reached only if every entry was extracted or skipped without an exception.
			ret = true;

		} catch (BadPasswordException) {
			pErrors.Add(new ConverterError(ConverterError
										  .ERROR_FILE_IS_NO_NAVIGATOR_PROJECT_ARG0_FILE,
										   pZipFilePath));
		} catch (Exception e) {
			pErrors.Add(new ConverterError(ConverterError
										  .ERROR_WHILE_UNZIPPING_ARG0_ZIPFILE_ARG1_TARGET,
										   e, pZipFilePath, pTargetFolderPath));
		}

		return ret;

	}

	/// <summary>Prüft, ob der Eintrag beim Entpacken innerhalb des angegebenen Ordners landet
	/// </summary>
	private static bool IsInsideFolder(string pFolderPath, string pEntryName) {
		string baseDir = Path.GetFullPath(pFolderPath);
		// The trailing separator keeps a sibling folder such as "C:\tmp\ab2" from passing the
		// prefix test against the base "C:\tmp\ab".
		if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) {
			baseDir += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(Path.Combine(baseDir, pEntryName));
		return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
	}

	#endregion // Static Methods
}
