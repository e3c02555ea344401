/*
 * Decides whether the product is licensed from a key that an ILicenseStorer loads when the object
 * is built. Each check parses the key and builds license information from it, directly for a plain
 * evaluation key or through the Decoder for a coded key. That information sits in a shared field
 * that the key information properties read. Register stores a new key and re-runs the check.
 */
using System;
using Controller.Licensing;
using PriveLix.Core;

namespace Controller
{
	public class Protector
	{
		private const int evalutionPeriod = 30;

		private ILicenseStorer licenseStorer;
		private IDecoder decoder;
		private bool isRegistered = false;
		private string key = "";
		private LicenseInformation info = new LicenseInformation();

		public Protector(ILicenseStorer storer)
		{
			licenseStorer = storer;
			key = licenseStorer.LoadKey();
		}

		/// <summary>
		/// Without a storer argument, the key is loaded through the registry storer of the current
		/// user.
		/// </summary>
		public Protector() :this (new RegistryCurrentUserKeyStorer())
		{
		}

		public ILicenseStorer LicenseStorer
		{
			get{return licenseStorer;}
			set{licenseStorer = value;}
		}

		public IDecoder Decoder
		{
			get{return decoder;}
			set{decoder = value;}
		}

		public bool IsRegistered
		{
			get
			{
				// Reading this property re-runs the full check, so it also refreshes the
				// information behind LicenseType, Owner and the other key properties.
				isRegistered = CheckKey();
				return isRegistered;
			}
		}

		public string Key
		{
			get{return key;}
		}

		/// <summary>
		/// Checks product key and fill license information.
		/// </summary>
		public bool CheckKey(string key)
		{
			try
			{
				string keyWithoutFormat = KeyStringFormatter.ParseKey(key);
				LicenseConverter.KeyType type = LicenseConverter.GetKeyType(keyWithoutFormat);
				string keyBody = LicenseConverter.GetKeyBody(keyWithoutFormat);
				if (type == LicenseConverter.KeyType.Plain)
				{
					info = new LicenseInformation();
					info.LicenseType = LicenseInformation.LicType.Evalution;
					info.User = "Evaluation User";
					info.PurchaiseDate = LicenseConverter.ParsePlainDate(keyBody);
				}
				else if(LicenseConverter.KeyType.Coded == type)
				{
					byte[] licenseString = LicenseConverter.KeyToLicense(keyBody);
					// Decoder must be set first; when it is null this call throws, and the catch
					// below turns that into false.
					byte[] infoString = decoder.Decode(licenseString);
					info = LicenseInformation.ByteArrayToInfo(infoString);
				}
				if (info.LicenseType == LicenseInformation.LicType.Evalution)
				{
					// An evaluation key holds for 30 days from its date: a date 10 days old
					// passes, while one 31 days old or one in the future fails.
					return (DateTime.UtcNow >= info.PurchaiseDate && DateTime.UtcNow <= info.PurchaiseDate + new TimeSpan(evalutionPeriod, 0,0,0));
				}
				else
				{
					return (info.User != null) && (info.User.Length > 0);
				}
			}
			catch(Exception)
			{
				// Any parse, decode or conversion failure counts as an unregistered key instead of
				// reaching the caller.
				return false;
			}
		}
		
		/// <summary>
		/// Checks current product key.
		/// </summary>
		public bool CheckKey()
		{
			return CheckKey(key);
		}

		/// <summary>
		/// Register product with the given key.
		/// </summary>
		public bool Register(string key)
		{
			string keyWithoutFormat = KeyStringFormatter.ParseKey(key);
			this.key = keyWithoutFormat;
			licenseStorer.SaveKey(keyWithoutFormat);
			return IsRegistered;
		}

		// Key information
		#region Key information
		public LicenseInformation.LicType LicenseType
		{
			get{return info.LicenseType;}
		}

		public DateTime EvalutionStart
		{
			get{return info.PurchaiseDate;}
		}

		public int EvalutionPeriod
		{
			get{return evalutionPeriod;}
		}

		public string Owner
		{
			get{return info.User;}
		}

		public string Organization
		{
			get{return info.Organization;}
		}

		public long CustomerId
		{
			get{return info.CustomerId;}
		}

		public byte Version
		{
			get{return info.Version;}
		}
		#endregion Key information
	}
}
