// Stand-in for the sign-in service, which is not rebuilt here: it signs every request in as the
// user named by the setting SignIn:UserName, and signs in nobody when that setting is empty.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace ChargebeeAdmin.Stubs
{
    public class StandInSignInHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "StandInSignIn";

        private readonly IConfiguration _configuration;

        public StandInSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
            UrlEncoder encoder, IConfiguration configuration) : base(options, logger, encoder)
        {
            this._configuration = configuration;
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string userName = _configuration["SignIn:UserName"];
            if (string.IsNullOrEmpty(userName))
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }
            ClaimsIdentity identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, userName) }, SchemeName);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
        }
    }
}
