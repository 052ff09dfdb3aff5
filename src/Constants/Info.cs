/*
 * Static console strings: a title, a header banner, and the banner that ExitApp prints before
 * returning ExitCode.Terminate.
 */
namespace Zendedex.SecretServer.Client.Rhel6.Constants
{
    internal class Info
    {
        public static string Title = "Contoso Secret Server CLI";

        /// <summary>
        /// A verbatim literal keeps the art's backslashes and line breaks exactly as typed, and the
        /// newline right after the opening quote puts the art on its own line.
        /// </summary>
        public static string Header =
@"
 (                               (                                        (     (     
 )\ )                        )   )\ )                                (    )\ )  )\ )  
(()/(   (      (      (   ( /(  (()/(   (   (     )      (   (       )\  (()/( (()/(  
 /(_)) ))\  (  )(    ))\  )\())  /(_)) ))\  )(   /((    ))\  )(    (((_)  /(_)) /(_)) 
(_))  /((_) )\(()\  /((_)(_))/  (_))  /((_)(()\ (_))\  /((_)(()\   )\___ (_))  (_))   
/ __|(_))  ((_)((_)(_))  | |_   / __|(_))   ((_)_)((_)(_))   ((_) ((/ __|| |   |_ _|  
\__ \/ -_)/ _|| '_|/ -_) |  _|  \__ \/ -_) | '_|\ V / / -_) | '_|  | (__ | |__  | |   
|___/\___|\__||_|  \___|  \__|  |___/\___| |_|   \_/  \___| |_|     \___||____||___|  
";

        /// <summary>
        /// Printed by ExitApp, so edits here change what the exit command shows.
        /// </summary>
        public static string ApplicationTerminated =
@"
  *   )                                        )       (     
` )  /(   (   (       )    (             )  ( /(   (   )\ )  
 ( )(_)) ))\  )(     (     )\   (     ( /(  )\()) ))\ (()/(  
(_(_()) /((_)(()\    )\  '((_)  )\ )  )(_))(_))/ /((_) ((_)) 
|_   _|(_))   ((_) _((_))  (_) _(_/( ((_)_ | |_ (_))   _| |  
  | |  / -_) | '_|| '  \() | || ' \))/ _` ||  _|/ -_)/ _` |  
  |_|  \___| |_|  |_|_|_|  |_||_||_| \__,_| \__|\___|\__,_|  
";
    }
}
