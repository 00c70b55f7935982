// Stand-in for the licence library behind global::Registration, which no package registry serves.
// It always answers "not registered": the program runs as a demo and nothing here can register it.
// In demo its user name is the demo text, which the reports draw across every page.
using System.Windows.Forms;

public static class Registration
{
    public const int NotRegistered = 0;

    private const string DemoText = "DEMO";

    public static bool IsDemo => true;

    public static string UserName => IsDemo ? DemoText : string.Empty;

    public static string PhoneNumber => string.Empty;

    public static string Mail => string.Empty;

    public static string Address => string.Empty;

    public static void Initialise(int productCode, bool silent, string languageLetters)
    {
    }

    public static bool CheckRegisterData(string registerData)
    {
        return false;
    }

    public static int CheckRegistration()
    {
        return NotRegistered;
    }

    public static string GetFullInfo()
    {
        return DemoText;
    }

    public static void ShowRegistrationForm()
    {
        MessageBox.Show("This copy cannot be registered.", "Registration");
    }
}
