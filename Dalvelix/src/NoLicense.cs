namespace Dalvelix 
{
   /// <summary>
   /// This class always return true and implement only Dummy functions.
   /// </summary>
   public class NoLicense : ILicense
   {
      /// <summary>
      /// Obtain license and check license validity.
      /// </summary>
      /// <returns>always return true</returns>
      public override bool checkLicense() 
      {
         // Grants without reading or keeping any license state.
         return true;
         
      }// end of checkLicense

   }// end of NoLicense

} // namespace Dalvelix
