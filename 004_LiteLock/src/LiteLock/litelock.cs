/*
 * Exposes licence and trial status for a product on top of LicenseStore. LiteApplication holds a
 * product's display and registry details. Lock wraps one LicenseStore, checks a user-entered code
 * against the store's computed one before saving it, and folds the store's checks into a single
 * RegistrationState. The trial runs 30 days from a recorded first-run date, which callers set
 * through SaveFirstRunDate.
 */
using System;
using AxsUtils;
using LLCryptoLib.Crypto;
using LLCryptoLib.Utils;
using System.Runtime.Serialization;

namespace LiteLock
{
    public class LiteApplication
    {
        protected  string lKey;

        protected  string lName;

        protected  string lUrl;

        protected  string lBuy;
        
        protected string lSysvol;        

        public LiteApplication(string name, string url, String key, string buy, string sysvol)
        {
            lKey=key;
            lName = name;
            lUrl=url;
            lBuy=buy;
            lSysvol=sysvol;
        }


        public string Name 
        {
            get{ return lName;}
        }

        public string BuyLink 
        {
            get{ return lBuy;}
        }

        public string Url 
        {
            get{ return lUrl;}
        }

        public string RegistryKey 
        {
            get{ return lKey;}
        }

        public string Sysvol
        {
            get{ return lSysvol;}
        }
        
        /// <summary>
        /// Sums the character codes of sysvol and name; for example, "A" and "B" give 65 + 66 =
        /// 131.
        /// </summary>
        public override int GetHashCode()
        {
            int k =0;

            foreach(char x in this.lSysvol)
            {
                k+=x;
            }
            
            foreach(char x in this.lName)
            {
                k+=x;
            }            
            
            return k;
        }

        public override string ToString() 
        {
            return lName;
        }
        /// <summary>
        /// Compares name, URL and registry key. A non-LiteApplication argument makes the cast
        /// throw, and a null one fails on app.Name. Both exceptions are caught and printed, and the
        /// method returns false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool result = false;
            try 
            {   
                LiteApplication app= (LiteApplication) obj;
                if (this.lName.Equals(app.Name) 
                    && this.lUrl.Equals(app.Url) 
                    && this.lKey.Equals(app.lKey)) 
                {
                    return true;
                }
            } 
            catch (Exception e) 
            {
                Console.WriteLine(e.StackTrace);
            }
            return result;
        }


    }
    [Serializable()]
    public class LiteLockException : System.Exception
    {
        public LiteLockException() : base("LiteLock General Exception") 
        {
        }

        public LiteLockException(string message) : base(message)
        {
        }

        public LiteLockException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LiteLockException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
    public class Lock
    {
		public const int TrialDays = 30;
		internal LicenseStore store;

        public Lock( string relativeKey, string sysvol)
        {
			
            store = new LicenseStore(relativeKey, sysvol);
        }

        public bool IsRegistered 
        {
            get { return store.IsRegistered();}
        }

        /// <summary>
        /// Only a code that passes Decode is compared. On a match, the user details and the decoded
        /// code are saved, and IsRegistered later checks against them.
        /// </summary>
        public bool RegisterUser(string firstname, string lastname, string email, string code)
        {
            string rc = Decode(code);
            if (rc ==null)
            {
                return false;
            }

            string tmp = store.ComputeCode(firstname, lastname, email);
            tmp = tmp.Trim();
            if (tmp.Equals(rc))
            {
                store.StoreUserDetails(firstname, lastname, email);
                store.StoreRegistrationCode(rc);
                return true;
            }

            return false;
        }

        public void SaveFirstRunDate()
        {
            store.RecordFirstRunToday();
        }

        /// <summary>
        /// Stores a given date in place of today. The DateTime constructor throws
        /// ArgumentOutOfRangeException for an impossible date.
        /// </summary>
        public void SaveFirstRunDate(int year, int month, int day)
        {
            String dtString = Dates.DateToString(new DateTime(year, month, day));
            store.StoreFirstRunDate(dtString);
        }

        public string FullName
        {
            get {return store.GetFullName(); }
        }

        /// <summary>
        /// With no date stored, DaysSinceFirstRun is -1, so this reads 31. After 12 days it reads
        /// 18.
        /// </summary>
        public short TrialDaysLeft
        {
            get { return (short) (TrialDays - store.DaysSinceFirstRun()); }
        }

        public short DaysUsed
        {
            get { return store.DaysSinceFirstRun(); }
        }

        /// <summary>
        /// The checks run in priority order, so a valid registration wins even over tampering, and
        /// first run is tested before expiry. With a date stored and the markers intact, a day
        /// count from 0 to 30 gives IN_TRIAL and any other count gives EXPIRED.
        /// </summary>
        public RegistrationState State
        {
            get 
            { 
                RegistrationState result;

                if (IsRegistered)
                {
                    result = RegistrationState.REGISTERED_COPY;
                }
                else  if (IsTampered())
                {
                    result = RegistrationState.TAMPERED;
                }
                else  if (IsFirstRun())
                {
                    result = RegistrationState.FIRST_RUN;
                }
                else  if (Expired())
                {
                    result = RegistrationState.EXPIRED;
                }
                else  if (TrialDaysLeft >=0)
                {
                    result = RegistrationState.IN_TRIAL;
                }
                else 
                {
                    result = RegistrationState.UNKNOWN;
                }
                return result;
            }
        }
        bool IsFirstRun()
        {
            return store.IsFirstRunState();
        }

        /// <summary>
        /// Without a stored date, nothing has expired. Otherwise a count above 30 or below 0 counts
        /// as expired, for example 31 days or a date in the future.
        /// </summary>
        bool Expired()
        {

            if(store.HasFirstRunDate())
            {
                short days = store.DaysSinceFirstRun();
                if (days > (TrialDays) || (days <0 || days > 45))
                {
                    return true;
                }
            }
            return false;
        }

        bool IsTampered()
        {
            return ! store.IsRegistryValid();
        }
        /// <summary>
        /// Accepts only a 59-character code with 'L' at positions 2 and 8, trims it and turns every
        /// 'L' into a space. Anything else gives null, and registration fails.
        /// </summary>
        private string Decode(string input)
        {
            string result = null;
            if(input != null && input.Length==(59) && input[2]=='L' && input[8]=='L')
            {
                result = input.Trim();
                result=result.Replace('L',' ');
            }
            return result;
        }
    }

}
