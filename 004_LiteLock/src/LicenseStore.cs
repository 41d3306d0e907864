/*
 * Manages a product's licence and trial data, which is kept in HKLM registry values. The
 * constructor picks per-product identifiers from the ending of the registry key, then loads the
 * encoded first-run date and the user details into fields once. Later checks use those fields, but
 * read the consistency markers and the stored code from the registry again on every call.
 * Registration is proven by recomputing a code from the name and email with a product key and
 * matching it to the stored "RC" value. Every such check first requires the markers to match.
 */
using System;
using Microsoft.Win32;
using System.Text;
using AxsUtils;
using AxsUtils.Win32;
using LiteLock;
using LLCryptoLib;
using LLCryptoLib.Crypto;
using LLCryptoLib.Utils;

internal class LicenseStore
{
	private string fsFirstName;
	private string fsLastName;
	private string fsEmail;
	private string fsFullKeyPath;
	private string fsRMValue;
	private string fsGuid;
	private string fsSysVol;
	private string fsCodeKey;
	private DateTime fdtDate=DateTime.MinValue;
	
	
	/// <summary>
	/// Order matters: BuildFullPath must run first, because both reads depend on the fsGuid and
	/// fsFullKeyPath it sets.
	/// </summary>
	public LicenseStore(string registryKey, string sysvol)
	{
		fsSysVol=sysvol;
		BuildFullPath(registryKey);
		ReadFirstRunDate();
		ReadUserInfo();
	}
	
	/// <summary>
	/// Joins email, first name and last name, encrypts the result with Triple DES under the
	/// product's code key, fixes it at 20 characters and then hex-encodes it. Returns null if any
	/// input is null.
	/// </summary>
	public string ComputeCode(string firstName, string lastname, string email)
	{
		if(firstName ==null || lastname==null || email==null)
		{
			return null;
		}
		
		StringBuilder sb = new StringBuilder(email);

		sb.Append(firstName);
		sb.Append(lastname);

		
		TextAlgorithmParameters  textParams = new TextAlgorithmParameters(7,fsCodeKey); 
		TextCrypter tc =TextCrypterFactory.Create(SupportedTextAlgorithms.TripleDES, textParams);
		
		string s = tc.TextEncryptDecrypt(sb.ToString(), true);
		// Longer ciphertext is cut to 20 characters and shorter ciphertext is padded with '#'. For
		// example, 15 characters gain 5, so the text passed to Text2Hex always has 20 characters.
		if(s.Length > 20)
		{
			s=s.Substring(0,20);
		}
		else
		{
			StringBuilder temp = new StringBuilder(s);
			while(temp.Length <20)
			{
				temp.Append('#');
			}
			s=temp.ToString();
		}
		
		return Hexer.Text2Hex(s, HexStyle.NoSeparators);
	}

	public string GetFullName()
	{
		if(IsRegistered())
		{
			StringBuilder sb = new StringBuilder(fsFirstName);
			sb.Append(' ');
			sb.Append(fsLastName);
			return sb.ToString();
		}
		
		return null;
	}
	
	public bool HasFirstRunDate()
	{
		if(fdtDate >DateTime.MinValue)
		{
			return true;
		}
		
		return false;
	} 

	/// <summary>
	/// Returns -1 when no date was loaded, so Lock.TrialDaysLeft reads 31 in that case.
	/// </summary>
	public short DaysSinceFirstRun()
	{
		if (fdtDate == DateTime.MinValue)
		{
			return -1;
		}
		else
		{
			return (short)Dates.DaysOld(fdtDate);
		}
	} 
	public void RecordFirstRunToday()
	{
		string date = Dates.DateToString(Dates.TodayDate);
		StoreFirstRunDate(date);
	}

	/// <summary>
	/// Stores the hex-encoded date under the AppID key, not under the product key where the user
	/// details go. ReadFirstRunDate reads it back from the same AppID key.
	/// </summary>
	public void StoreFirstRunDate(string dt)
	{
		string val=Encode(dt);
		SetRegValue("Data",val);
		
	}
	
	public void  StoreUserDetails(string firstname, string lastname, string email)
	{
		SetUserRegValue("FirstName", Encode(firstname));
		SetUserRegValue("LastName", Encode(lastname));
		SetUserRegValue("Email", Encode(email));
	}
	
	public void StoreRegistrationCode(string RC)
	{
		SetUserRegValue("RC", RC);
	}
	/// <summary>
	/// All three markers must be present and match: the AppID "Sysvol" value must equal the
	/// constructor's sysvol, "RMI" under the product key must equal the product marker, and "Expiry
	/// Days" must equal "14". Any missing value yields false.
	/// </summary>
	public bool IsRegistryValid()
	{
		string type = WinRegistry.GetHKLMValue("Classes\\AppID\\"+fsGuid, "Sysvol");
		string cValue = GetUserRegValue("RMI");
		string cValue2 = GetUserRegValue("Expiry Days");
		
		if (type ==null ||cValue ==null || cValue2 ==null)
		{
			return false;
		}
		
		if(cValue.Equals(fsRMValue) && cValue2.Equals("14") 
			&& type.Equals(fsSysVol))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True only when no first-run date is stored yet and the markers are intact.
	/// </summary>
	public bool IsFirstRunState()
	{
		if(fdtDate == DateTime.MinValue && IsRegistryValid())
		{
			return true;
		}
		
		return false;
	}

	public bool IsRegistered()
	{
		return IsUserInfoValid();
	}

	private static string Encrypt(string s)
	{
		TextCrypter tc =TextCrypterFactory.Create(SupportedTextAlgorithms.DES, null);
		return tc.TextEncryptDecrypt(s, true);
	}

	/// <summary>
	/// A missing value, or one that fails to decode, leaves fdtDate at DateTime.MinValue, which the
	/// other methods read as "no date".
	/// </summary>
	private void ReadFirstRunDate()
	{
		
		string val = GetUserValue("Data");
		if(val!=null)
		{
			string s = Decrypt(val);
			if (s==null)
			{
				fdtDate = DateTime.MinValue;	
			}
			else
			{
				fdtDate = Dates.StringToDate(s);
			}
		}
		else
		{
			fdtDate = DateTime.MinValue;
		}
	}
	/// <summary>
	/// Stops at the first missing value, so the later fields stay null and IsUserInfoValid then
	/// fails.
	/// </summary>
	private void ReadUserInfo()
	{
		
		string first = GetUserRegValue("FirstName");
		if (first!=null)
		{
			fsFirstName = Decrypt(first);
		}
		else
		{
			return;
		}
		string last= GetUserRegValue("LastName");
		if (last !=null)
		{
			fsLastName = Decrypt(last);	
		}
		else
		{
			return;
		}
		
		string em= GetUserRegValue("Email");
		if (em !=null)
		{
			fsEmail = Decrypt(em);	
		}
	}
	/// <summary>
	/// Reverses Encode. The library signals failure with a result starting with "Error", which is
	/// mapped here to null.
	/// </summary>
	private static string Decrypt(string s)
	{
		TextAlgorithmParameters  textParams = new TextAlgorithmParameters(2,  "STORE_PASSPHRASE_PLACEHOLDER"); 
		TextCrypter tc =TextCrypterFactory.Create(SupportedTextAlgorithms.HexDecoder,textParams);
		
		string result =tc.HexEncryptDecrypt(s, false, HexStyle.NoSeparators);
		if(result.StartsWith("Error"))
		{
			return null;
		}
		
		return result;
	}

	private static string Encode(string s)
	{
		TextAlgorithmParameters  textParams = new TextAlgorithmParameters(2,  "STORE_PASSPHRASE_PLACEHOLDER"); 
		TextCrypter tc =TextCrypterFactory.Create(SupportedTextAlgorithms.HexDecoder,textParams);
		
		string result =tc.HexEncryptDecrypt(s, true, HexStyle.NoSeparators);
		if(result.StartsWith("Error"))
		{
			return null;
		}
		
		return result;
	}

	/// <summary>
	/// Compares the stored code with a fresh ComputeCode over the loaded names, trimmed the same
	/// way RegisterUser trims the code before storing it.
	/// </summary>
	private bool IsUserInfoValid()
	{
		if (!IsRegistryValid())
		{
			return false;
		}
		
		if (fsFirstName==null)
		{
			return false;
		}

		if (fsLastName==null ||fsEmail==null)
		{
			return false;
		}

		string rem = CreateStoredCode();
		if (rem ==null)
		{
			return false;
		}
				
		rem = rem.Trim();
		string rePath = GetUserRegValue("RC");
		if (rem.Equals(rePath))
		{
			return true;
		}

		return false;
	}

	private string CreateStoredCode()
	{
		return ComputeCode(fsFirstName, fsLastName, fsEmail);
	}
	
	
	private void SetRegValue(string name, string value)
	{
		WinRegistry.SetHKLMValue("Classes\\AppID\\"+fsGuid,name,value);
	}

	private string GetUserValue(string key)
	{
		return WinRegistry.GetHKLMValue("Classes\\AppID\\"+fsGuid, key);
	}

	private void SetUserRegValue(string name, string value)
	{
		WinRegistry.SetHKLMValue(fsFullKeyPath,name,value);
	}

	private string GetUserRegValue(string name)
	{
		return WinRegistry.GetHKLMValue(fsFullKeyPath, name);
	}
	
	
	/// <summary>
	/// Chooses the AppID GUID, the marker and the code key by the key's ending. Any other ending
	/// throws LiteLockException, so the constructor fails for an unknown product.
	/// </summary>
	private void BuildFullPath(string relKey)
	{
		fsFullKeyPath = relKey;
		
		if(relKey.EndsWith("NCrypt"))
		{
			fsGuid = "{c6d714a8-67c0-4339-8e20-38cef791cfa1}";
			fsRMValue = "SLLWM929L201";
			fsCodeKey =Encrypt("CODE_KEY_PLACEHOLDER_NCRYPT");
		}
		else if (relKey.EndsWith("Iside"))
		{
			fsGuid = "{d510ec20-bf05-4c4c-a6f2-dd77d7ff1c82}";
			fsRMValue = "SLLWM929L202";
			fsCodeKey=Encrypt("");
		}
		else if (relKey.EndsWith("Folder Crypt"))
		{
			fsGuid = "{1eb085f3-ccce-478b-8391-8b976e833bec}";
			fsRMValue = "SLLWM929L203";
			fsCodeKey=Encrypt("");
		}
		else if (relKey.EndsWith("NShred"))
		{
			fsGuid = "{fdfbf925-8313-497d-8479-3a14c628dfb6}";
			fsRMValue = "SLLWM929L205";
			fsCodeKey=Encrypt("CODE_KEY_PLACEHOLDER_NSHRED");
		}
		else
		{
			throw new LiteLockException("Unknown GarreZa Application");
		}
	}
	
}
