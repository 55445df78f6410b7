using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.IO;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;
using EsfAEventLib.Helper;
using EsfAEventLib;

public sealed class EnergyHelpers
{
	internal static T Deserialize<T>(string sJson) where T : class
	{
		T value = null;
		try
		{
			value = JsonConvert.DeserializeObject<T>(sJson);
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, null, null);
		}
		return value;
	}

	internal static EsfAEvent DeserializeEvent(string sJson)
	{
		JsonSerializerSettings settings = new JsonSerializerSettings
		{
			Converters = new List<JsonConverter>	{ new EsfAEventConverter() },
			TypeNameHandling = TypeNameHandling.None
		};
		EsfAEvent value = null;
		try
		{
			value = JsonConvert.DeserializeObject<EsfAEvent>(sJson, settings);
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, null, null);
		}
		return value;
	}

	internal static string ToHexString(byte[] data)
	{
		StringBuilder hex = new StringBuilder(data.Length * 2);
		foreach (byte ch in data)
		{
			hex.Append("0x");
			hex.AppendFormat("{0:x2}", ch);
			hex.Append(' ');
		}
		return hex.ToString();
	}

	internal static JObject PatchConnectPayload(JObject json)
	{
		JObject jo = new JObject(json);
		try
		{
			if (jo[Constants.CMD].ToString() == MessageNames.Connect)
			{
				jo[Constants.D][Constants.Token] = "<token>";
			}
		}
		catch (Exception) { }
		return jo;
	}

	internal static float ComputeEnergy(float avgPower, float seconds, float factor)
	{
		return ((avgPower * seconds / 3600F) * factor);
	}

	internal static float ScaleByUnit(float value, string sUnit)
	{
		if (IsNotKilowattHours(sUnit))
		{
			value = value / 1000;
		}
		return value;
	}

	internal static bool IsNotKilowattHours(string sUnit)
	{
		return (sUnit != Constants.KILOWATTHOUR && sUnit != Constants.KILOWATTPERHOUR && sUnit != Constants.KILO_WATT_HOUR);
	}

	/**********************************************
	* 
	* get esf gid 
	*
	**********************************************/
	internal static Guid ResolveDatapointGuid(string dataTag, string device, string ef)
	{
		Guid gid = Guid.Empty;		
		string nameTag = dataTag + "_" + device + (ef.Equals(string.Empty) ? string.Empty : "_" + ef);
		switch (Fnv1aHash.ComputeHash(nameTag))
		{
			case 3062310272:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_LEVEL_ACTUAL);
				break;

			case 2689560729:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEIN_DAY);
				break;

			case 1796926149:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEOUT_DAY);
				break;

			case 582106549:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEIN_ACTUAL);
				break;

			case 3905142721:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEOUT_ACTUAL);
				break;

			case 2947405869:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEIN_SUM);
				break;

			case 1876249833:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CHARGEOUT_SUM);
				break;

			case 1212132142:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_VOLTAGE_ACTUAL);
				break;

			case 1568120257:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.BATTERY_CURRENT_ACTUAL);
				break;

			case 3008203801:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDOUT_DAY);
				break;

			case 2115569221:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDIN_DAY);
				break;

			case 358534197:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDOUT_ACTUAL);
				break;

			case 3681570369:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDIN_ACTUAL);
				break;

			case 3389136813:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDOUT_SUM);
				break;

			case 2317980777:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.GRID_FEEDIN_SUM);
				break;

			case 4158527811:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.HOUSECONSUMPTION_DAY);
				break;

			case 3962994071:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.HOUSECONSUMPTION_ACTUAL);
				break;

			case 124297107:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.HOUSECONSUMPTION_SUM);
				break;

			case 780458175:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.POWER_PRODUCTION_DAY);
				break;

			case 3845649275:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.POWER_PRODUCTION_ACTUAL);
				break;

			case 3424876231:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.POWER_PRODUCTION_SUM);
				break;

			case 3841815749:
				gid = GatewayHost.GetValueStore().GetGuidForTag(EnergyKey.POWER_SURPLUS_ACTUAL);
				break;

			case 85051484:
			case 116004864:
			case 224775501:
			case 417492745:
			case 490094169:
			case 529858539:
			case 577974996:
			case 592908685:
			case 654929001:
			case 873277837:
			case 971004327:
			case 1046704857:
			case 1219173723:
			case 1282599236:
			case 1387398561:
			case 1488152441:
			case 1519801597:
			case 1523789794:
			case 1572385075:
			case 1621087555:
			case 1677406899:
			case 1892294358:
			case 1978539645:
			case 2046819093:
			case 2109606309:
			case 2216649111:
			case 2343768983:
			case 2350561709:
			case 2356690971:
			case 2420675410:
			case 2459918178:
			case 2485144214:
			case 2507044897:
			case 2554042644:
			case 2607171533:
			case 2737716100:
			case 2914509433:
			case 2975520342:
			case 3030363758:
			case 3043957311:
			case 3101050697:
			case 3123108985:
			case 3132035321:
			case 3189983313:
			case 3356803794:
			case 3424369932:
			case 3461790543:
			case 3472995933:
			case 3628219109:
			case 3650518729:
			case 3661432925:
			case 3670918247:
			case 3807569457:
			case 3808629349:
			case 3874420777:
			case 3933997084:
			case 4073305197:
			case 4087419861:
			case 4141448629:
				break;

			default:
				SolarTelemetry.Log<EnergyHelpers>("Unknown tag " + nameTag, LogLevel.Warning, null, null, null, null);
				break;
		}//switch

		return gid;
	}

	internal static HttpMethod ParseHttpMethod(string sMethod)
	{
		HttpMethod method = null;
		sMethod = (sMethod == null ? string.Empty : sMethod);

		if (sMethod.ToUpper() == "GET")
		{
			method = HttpMethod.Get;
		}
		else if (sMethod.ToUpper() == "PATCH")
		{
			method = HttpMethod.Patch;
		}
		else if (sMethod.ToUpper() == "POST")
		{
			method = HttpMethod.Post;
		}
		else if (sMethod.ToUpper() == "PUT")
		{
			method = HttpMethod.Put;
		}
		else if (sMethod.ToUpper() == "HEAD")
		{
			method = HttpMethod.Head;
		}
		else if (sMethod.ToUpper() == "DELETE")
		{
			method = HttpMethod.Delete;
		}
		else if (sMethod.ToUpper() == "OPTIONS")
		{
			method = HttpMethod.Options;
		}
		else
		{
			method = HttpMethod.Get;
		}
		

		return method;
	}

	/// <summary>
	/// convert string to float
	/// </summary>
	/// <param name="value">string input</param>
	/// <returns>float value</returns>
	internal static float ParseFloat(string value)
	{
		float fValue = 0;
		try
		{
			fValue = float.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, e, null);
		}

		return fValue;
	}

	internal static float ComputeScaledDifference(string sPAC, string duration, string sUnit)
	{
		float fPAC = ParseFloat(sPAC);
		float fDuration = ParseFloat(duration);		
		float fUnit = ParseFloat(sUnit);
		return EnergyHelpers.MultiplyDifference(fPAC, fDuration, fUnit);
	}

	internal static float MultiplyDifference(float value, float subtrahend, float factor)
	{
		return ((value - subtrahend) * factor);
	}

	internal static void RunBlockPortRuleCommand(ushort port, bool automatic)
	{
		string arg = (automatic ? "-a " + port + "_" : "-d " + port + "_");
		string cmd = String.Format("/c netsh advfirewall firewall set rule {0} new action=block", arg);
		ProcessStartInfo info = new ProcessStartInfo("cmd.exe", cmd);
		info.Verb = "runas";
		info.CreateNoWindow = true;
		info.WindowStyle = ProcessWindowStyle.Hidden;
		info.UseShellExecute = true;
		Process process = System.Diagnostics.Process.Start(info);
		process.WaitForExit();
	}

	internal static bool TryRunBlockPortRuleCommand(ushort port, bool automatic)
	{
		try
		{
			EnergyHelpers.RunBlockPortRuleCommand(port, automatic);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	internal static void RunAllowPortRuleCommand(ushort port, bool automatic)
	{
		string arg = (automatic ? "-a " + port + "_" : "-d " + port + "_");
		string cmd = String.Format("/c netsh advfirewall firewall set rule {0} new action=allow", arg);
		ProcessStartInfo info = new ProcessStartInfo("cmd.exe", cmd);
		info.Verb = "runas";
		info.CreateNoWindow = true;
		info.WindowStyle = ProcessWindowStyle.Hidden;
		info.UseShellExecute = true;
		
		Process process = System.Diagnostics.Process.Start(info);
		process.WaitForExit();
	}

	internal static bool TryRunAllowPortRuleCommand(ushort port, bool automatic)
	{
		try
		{
			EnergyHelpers.RunAllowPortRuleCommand(port, automatic);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	internal static EsfAEvent CreateEvent(Guid id, float value)
	{
		return EsfAEventFactory.createEsfAEvent(
			id, 
			value, 
			Category.SETPOINT, 
			GatewayHost.GetSettings().Project.GID, 
			Reason.EVENT_SPONTANEOUS,
			Guid.NewGuid(), 
			DateTime.UtcNow, 
			String.Empty, 
			GatewayHost.GetValueStore().GetEntry(id).Tag.ToString(), 
			"s", 
			string.Empty, 
			new DateTime(), 
			string.Empty, 
			Quality.PRELIMINARY, 
			null);
	}

	internal static string CombineDataPath(string fileName)
	{
		try
		{
			return Path.Combine(EnergyHelpers.GetInstallPath(), Constants.QuaneTec, Constants.esfms, Constants.Etc, fileName);
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, e, null);
			return String.Empty;
		}
	}

	internal static string GetInstallPath()
	{
		try
		{
			String result = String.Empty;
			if (Environment.Is64BitOperatingSystem)
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion"))
				{
					object value = key.GetValue("ProgramFilesDir");
					if (value != null)
					{
						result = value as string;
					}
				}
			}
			else
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion"))
				{
					object value = key.GetValue("ProgramFilesDir");
					if (value != null)
					{
						result = value as string;
					}
				}
			}
			return result;
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, e, null);
			return String.Empty;
		}
	}

	internal static void EnsureDirectoryExists(string fileName)
	{
		try
		{
			String path = Path.GetDirectoryName(fileName);
			if (!Directory.Exists(path))
			{
				// Try to create the directory.
				Directory.CreateDirectory(path);
			}
		}
		catch (Exception e)
		{
			SolarTelemetry.Log<EnergyHelpers>(e.Message, LogLevel.Error, null, null, e, null);
		}
	}

	internal static string GetFastestMacAddress()
	{
		string macAddress = string.Empty;
		long maxSpeed = -1;

		foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
		{
			SolarTelemetry.Log<EnergyHelpers>(nic.GetPhysicalAddress() + " Type: " + nic.NetworkInterfaceType, LogLevel.Debug, null, null, null, null);

			// getting mac address
			string mac = nic.GetPhysicalAddress().ToString();
			
			// keep the nic with the fastest speed
			if (nic.Speed > maxSpeed && !string.IsNullOrEmpty(mac) && mac.Length >= 12)
			{
				SolarTelemetry.Log<EnergyHelpers>("Speed: " + nic.Speed + " " + mac, LogLevel.Debug, null, null, null, null);
				maxSpeed = nic.Speed;
				macAddress = mac;
			}
		}

		return macAddress;
	}
}
