using System.Text;

namespace TokenIssuing {
  class TokenProvider {
    public static string CreateAccessToken() {
      CommunicationUnits.Util.Mac mac =
        new CommunicationUnits.Util.Mac("zhong", Encoding.UTF8.GetBytes("bx5Dt7YLwewo"));
      return CommunicationUnits.Util.TokenAuth.CreateToken(mac);
    }
  }
}
