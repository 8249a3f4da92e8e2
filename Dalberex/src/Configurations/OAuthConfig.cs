/*
 * Holds a shared static user and an empty login-success callback.
 */
using System;

namespace Dalberex.Configurations
{
  public class OAuthConfig
  {
    public static UserDetails User;

    public static Action SuccessfulLoginAction => new Action(() =>
    {
    });
  }
}
