/*
 * Builds an access token from a fixed key name and secret through UpdateCertUnits' Mac and
 * TokenAuth.CreateToken, passing no explicit lifetime.
 */
using System.Text;

namespace TokenIssuing {
  class TokenProvider {
    public static string CreateAccessToken() {
      UpdateCertUnits.Util.Mac mac =
        new UpdateCertUnits.Util.Mac("zhong", Encoding.UTF8.GetBytes("bx5Dt7YLwewo"));
      return UpdateCertUnits.Util.TokenAuth.CreateToken(mac);
    }
  }
}
