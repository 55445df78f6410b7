/*
 * Checks a list of template files: each must exist, and its first line must split on spaces into a
 * fixed marker, a fixed keyword compared in lower case, and the required version. Every failure
 * adds a ConverterError to the shared list and makes the overall result false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using SyvoVo.Converter;

using log4net;

/// <summary>
/// Prueft, ob die Templates vorhanden sind und in der ersten Zeile die benoetigte Version tragen.
/// </summary>
internal sealed class TemplateValidator
{
	public TemplateValidator()
	{
	}

	private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	internal static bool ValidateAll(IList<string> templatePaths, string requiredVersion, IList<ConverterError> errors)
	{
		bool valid = true;
		foreach (string templatePath in templatePaths)
		{
			// The non-short-circuit &= keeps checking the remaining paths after a failure. For
			// example, three paths with the second missing give false and one not-found error, and
			// the third path is still checked.
			valid &= Validate(templatePath, requiredVersion, errors);
		}
		return valid;
	}

	private static bool Validate(string templatePath, string requiredVersion, IList<ConverterError> errors)
	{
		bool valid = false;
		if (Exists(templatePath, errors))
		{
			string version = ReadVersion(templatePath, errors);
			if (version == requiredVersion)
			{
				valid = true;
			}
			else
			{
				errors.Add(new ConverterError(ConverterError.ERROR_TEMPLATE_HAS_WRONG_VERSION_ARG0_NAME_ARG1_NEEDVERSION, new string[] { templatePath, requiredVersion }));
			}
		}
		return valid;
	}

	private static bool Exists(string templatePath, IList<ConverterError> errors)
	{
		bool exists = false;
		if (File.Exists(templatePath))
		{
			exists = true;
		}
		else
		{
			errors.Add(new ConverterError(ConverterError.ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME, new string[] { templatePath }));
		}
		return exists;
	}

	private static string ReadVersion(string templatePath, IList<ConverterError> errors)
	{
		string firstLine = ReadFirstLine(templatePath, errors);
		return ParseVersion(firstLine);
	}

	private static string ReadFirstLine(string templatePath, IList<ConverterError> errors)
	{
		string firstLine = string.Empty;
		try
		{
			using (TextReader reader = new StreamReader(templatePath))
			{
				string line = reader.ReadLine();
				if (line != null)
				{
					firstLine = line;
				}
			}
		}
		catch (Exception ex)
		{
			// A read failure is recorded, and the first line stays empty, so ParseVersion returns
			// an empty version.
			errors.Add(new ConverterError(ConverterError.ERROR_READING_FILE_ARG0_NAME, ex, new string[] { templatePath }));
		}
		return firstLine;
	}

	/// <summary>
	/// Lines under 12 characters give an empty version without being split, and parts after the
	/// third are ignored. An empty version is logged when error logging is enabled.
	/// </summary>
	private static string ParseVersion(string line)
	{
		string version = string.Empty;
		if (line.Length >= 12)
		{
			string[] parts = line.Split(' ');
			if (parts.Length >= 3 && parts[0] == StringResources.GetString(48003550) && parts[1].ToLowerInvariant() == StringResources.GetString(48003495))
			{
				version = parts[2];
			}
		}
		if (logger.IsErrorEnabled && version.Length == 0)
		{
			logger.Error(line + StringResources.GetString(48003509));
		}
		return version;
	}
}
