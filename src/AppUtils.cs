/*
 * Asks Unity to close the application, then records in WasQuitted that a quit was requested.
 */
using UnityEngine;

public static class AppUtils
{
        public static bool WasQuitted { get; private set; }
        public static void Quit()
        {
            Debug.Log( "Exiting application" );
            Application.Quit();
            WasQuitted = true;
        }
}
