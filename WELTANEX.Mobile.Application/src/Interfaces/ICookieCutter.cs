 namespace WELTANEX.Mobile.Application.Interfaces
 {
     /// <summary>
     /// Interface to clear session cookies on native side.
     /// </summary>
     public interface ICookieCutter
     {
         /// <summary>
         /// Nukes the cookies
         /// </summary>
         void ClearCookies();
     }
 }
