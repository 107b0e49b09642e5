// Stand-in for the wider system's sign-in, which is not part of this module:
// it puts the user name, unit and year from web.config's appSettings into the session.
using System;
using System.Configuration;
using System.Web;

namespace Stubs
{
    public class SignInStub : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.PostAcquireRequestState += (s, e) =>
            {
                var session = HttpContext.Current.Session;
                if (session == null || session["default_UserName"] != null) return;
                foreach (string key in new[] { "default_UserName", "default_UnitNo", "default_Year" })
                    session[key] = ConfigurationManager.AppSettings[key];
            };
        }

        public void Dispose() { }
    }
}
