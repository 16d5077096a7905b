using System;
using IsLicenseDotNet;

namespace Dalvelix 
{
   /// <summary>
   /// This class wraps the license manager.
   /// </summary>
   public class LicenseManager 
   {
      /// <summary>
      /// Key type passed to CreateLicenseKeyEx2 for every evaluation key this class creates.
      /// </summary>
      private const ELicenseType EVALUATION_KEY_TYPE = (ELicenseType)85;

      /// <summary>
      /// The license object is initialized once here, and every other member works on that same
      /// instance.
      /// </summary>
      public LicenseManager(string productName, int major, int minor, int pid, string guid, string key) 
      {
         m_license = new IsLicenseMgrClass();
         m_license.Initialize(pid, productName, major, minor, key, guid);
      }

      /// <summary>
      /// Check license validity and set license message.
      /// </summary>
      /// <param name="lcs"> license string, may be blank</param>
      /// <param name="attachedString"> the attached strings </param>
      /// <returns>the validity of a license</returns>
      public bool ValidateLicense(string lcs, string attachedString) 
      {
         
         bool bRet = false;
         
         try 
         {
            
            // Any exception from validation becomes a fixed message and a false result, and the
            // status is not read in that case.
            m_message = m_license.ValidateLicenseEx(lcs, attachedString);
            
         } 
         catch 
         {
            
            m_message = "License manager internal error.";
            return bRet;
            
         }
         
         // The status is a set of bit flags and is read only after ValidateLicenseEx has run.
         int nState = m_license.GetStatus();
         
         // Rejecting flags are tested first, so they override the valid-temporary (4) and
         // valid-permanent (2) bits.
         if (IsTrue(nState, 8)       // invalid signature
             || IsTrue(nState, 16)   // invalid license
             || IsTrue(nState, 32)   // invalid system time
             || IsTrue(nState, 256)  // too many clients
             || IsTrue(nState, 128)  // revoked license
            )
            {
               
               bRet = false;
               
            }
         
         else if (IsTrue(nState, 4))      // valid temporary license
            {
               // A temporary license counts as valid only while its expired bit is clear.
               if (IsTrue(nState, 64))     // the license has expired
                  {
                     
                     bRet = false;
                     
                  }
               else
                  bRet = true;
               
            }
         
         else if (IsTrue(nState, 2))      // valid permanent license
            {
               
               bRet = true;
               
            }
         
         // A status that has neither bit 2 nor bit 4 set, and no rejecting bit, returns false.
         return bRet;
         
      } // validateLicense
      
      
      /// <summary>
      /// Get the displayed message to inform user current license state.
      /// </summary>
      /// <returns>string licenseMessage</returns>
      public string licenseMessage 
      {
         
         get 
         {
            
            return m_message;
            
         }
         
      }// licenseMessage
      
      
      /// <summary>
      /// Check whether a license is permanent.
      /// </summary>
      /// <param name="lcs"> it may be blank </param>
      /// <returns>true if it is permanent license</returns>
      public bool isPermanent(string lcs) 
      {
         
         // Reads the status left by the last ValidateLicense call; lcs is not used.
         int nState = m_license.GetStatus();
         return IsTrue(nState, 2);
         
      } // isPermanent
      
      /// <summary>
      /// Create an evaluation key.
      /// </summary>
      /// <param name="expDate"> expiration date </param>
      /// <param name="attachedString"> attached string</param>
      /// <param name="expDuration"> days from first used</param>
      /// <returns></returns>
      public string createEvaluationKey(DateTime expDate, string attachedString, int expDuration) 
      {
         
         return m_license.CreateLicenseKeyEx2(
                                              expDate, 
                                              expDuration, 
                                              1, 
                                              EVALUATION_KEY_TYPE,
                                              attachedString
                                              );
         
      } // createEvaluationKey
      
            
      /// <summary>
      /// True when every bit of nVal2 is set in nVal1, or when nVal1 has no bits outside nVal2.
      /// Examples: IsTrue(6, 4) is true, IsTrue(2, 4) is false, and IsTrue(0, x) is true for any x.
      /// </summary>
      private bool IsTrue(int nVal1, int nVal2) 
      {
         
         if ((nVal1 & nVal2) == nVal1 || (nVal1 & nVal2) == nVal2)
            {
               
               return true;
               
            }
         
         return false;
         
      }// end of IsTrue
      
      
      private IsLicenseMgrClass m_license;
      private string m_message;
      
   } // class LicenseManager
   
} // namespace Dalvelix
