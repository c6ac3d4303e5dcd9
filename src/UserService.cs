using Facebook.Unity;

/// <summary>
/// The player's social sign-in (Facebook).
/// </summary>
public class UserService
{
	static UserService instance;

	public static UserService Instance {
		get {
			if (instance == null) {
				instance = new UserService();
			}
			return instance;
		}
	}

	public bool IsSignedInSocial()
	{
		return FB.IsLoggedIn;
	}
}
