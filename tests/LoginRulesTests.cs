// Rules the sign-in jobs rest on (issue 4): the credentials token, the password-expiry rule of ConfirmToken,
// the encrypted preferences and the date helpers. They touch process-wide state (APPWorkSpace, RestService,
// Preferences), so the collection does not run in parallel with others.
using System.Globalization;
using System.Reflection;
using System.Text;
using com.albedex.daylunch.Core;
using com.albedex.velmevex;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.HTTP;
using Microsoft.Maui.Storage;
using Xunit;

namespace Tests;

/// <summary>
/// Process-wide state set here (APPWorkSpace, the RestService instance, the Preferences default)
/// would leak into any test running at the same time, so this collection runs alone.
/// </summary>
[CollectionDefinition(nameof(LoginRulesTests), DisableParallelization = true)]
public class LoginRulesCollection { }

[Collection(nameof(LoginRulesTests))]
public class LoginRulesTests
{
    /// <summary>
    /// Tokens are Base64 of UTF-8 text, so decoding them lets the assertions compare the readable
    /// '|'-joined fields.
    /// </summary>
    static string Plain(string token) => Encoding.UTF8.GetString(Convert.FromBase64String(token));

    [Theory]
    [InlineData("100234", "Pasta2024!", "1001", null, "100234|Pasta2024!|1001|COMAPP")]
    [InlineData("100240", "Città€2025!", "1001", null, "100240|Città€2025!|1001|COMAPP")]                  // UTF-8, as the server reads it
    [InlineData("100240", "Nuova2025!", "1001", "MTAwMjQwfFNjYWR1dGEyMDIzIXwxMDAxfENPTUFQUHxYWQ==", "100240|Nuova2025!|1001|COMAPP|XY")]   // old token's extra fields kept
    public void CredentialsToken_BuiltByRestService_ReadByLoginDataAndTheConfigRequest(string user, string pwd, string city, string oldToken, string expected)
    {
        // The expected strings show the field order: user, password, city, then the fixed COMAPP
        // tag.
        RestService.GetInstance().SetBearerToken(user, pwd, city, oldToken);
        Assert.Equal(expected, Plain(APPWorkSpace.BearerToken));
        Assert.Equal(user, LoginData.GetUserCodeFromBearerToken(APPWorkSpace.BearerToken));
        // This round trip shows that ConvertManager's pair reads the same UTF-8 bytes Plain does,
        // including the accented and euro characters of the second row.
        Assert.Equal(expected, ConvertManager.Base64Decode(ConvertManager.ToBase64String(expected)));

        var request = new HTTPGetUserConfig { Username = user, Password = pwd, CityCode = city };
        request.Prepare();
        Assert.Equal($"{user}|{pwd}|{city}|COMAPP", Plain(request.TokenToUse));
        // With Token set, Prepare uses it as given and builds nothing from Username or Password.
        request = new HTTPGetUserConfig { Token = "sp-token", CityCode = city };
        request.Prepare();
        Assert.Equal("sp-token", request.TokenToUse);
    }

    [Theory]
    [InlineData(-1, false, true, false)]    // expired: change required, the token is not installed
    [InlineData(null, false, true, false)]  // no expiry date counts as expired
    [InlineData(1, false, false, true)]     // valid: installed
    [InlineData(-1, true, false, true)]     // digital identity: no expiry check
    public void ConfirmToken_PasswordExpiryDecidesWhetherTheTokenIsInstalled(int? expiresInDays, bool spid, bool mustChange, bool installed)
    {
        // Days are relative to DateTime.Now, so -1 is always past and 1 always future whenever the
        // test runs. Null leaves the date unset.
        APPWorkSpace.UserConfig = new UserConfigItem { User = new UserItem { ExpirePasswordDate = expiresInDays is { } d ? DateTime.Now.AddDays(d) : null } };
        APPWorkSpace.Spid = spid;
        // These values are reset first, so the assertions see only what ConfirmToken itself
        // changes. The one-argument SetBearerToken makes "previous" the token in use.
        APPWorkSpace.ChangePasswordByUsersList = false;
        APPWorkSpace.TemporaryToken = "tmp";
        RestService.GetInstance().SetBearerToken("previous");

        APPWorkSpace.ConfirmToken("new");

        Assert.Equal(mustChange, APPWorkSpace.ChangePasswordByUsersList);
        Assert.Equal(installed ? "new" : "previous", APPWorkSpace.BearerToken);   // an expired login never replaces a token in use
        if (!spid) Assert.Equal(installed ? null : "tmp", APPWorkSpace.TemporaryToken);

        // The same row settings run again with no token installed, to check the first-login case.
        APPWorkSpace.BearerToken = null;
        APPWorkSpace.ConfirmToken("first");
        Assert.Equal("first", APPWorkSpace.BearerToken);   // with no token yet, even an expired one is kept for the change-password page
        // UserConfig and Spid are process-wide, so they are cleared to keep this user and flag out
        // of later tests.
        APPWorkSpace.UserConfig = null;
        APPWorkSpace.Spid = false;
    }

    /// <summary>
    /// This in-memory IPreferences lets the test inspect exactly what LoginData writes under each
    /// key.
    /// </summary>
    sealed class MemoryPreferences : IPreferences
    {
        public readonly Dictionary<string, object> Values = new();
        public bool ContainsKey(string key, string sharedName = null) => Values.ContainsKey(key);
        public void Remove(string key, string sharedName = null) => Values.Remove(key);
        public void Clear(string sharedName = null) => Values.Clear();
        public void Set<T>(string key, T value, string sharedName = null) => Values[key] = value;
        /// <summary>
        /// Values are cast back to T as stored, so reading with a different type throws
        /// InvalidCastException.
        /// </summary>
        public T Get<T>(string key, T defaultValue, string sharedName = null) => Values.TryGetValue(key, out var v) ? (T)v : defaultValue;
    }

    [Fact]
    public void Preferences_AreStoredEncrypted_ReadBackAndCleared()
    {
        var store = new MemoryPreferences();
        // SetDefault is non-public on Preferences and is reached by reflection, so every
        // Preferences call goes to the store above.
        typeof(Preferences).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { store });

        LoginData.SetLoginData("100234", "Pasta2024!", "1001", "dG9rZW4=", "False");
        // Encrypted storage means no stored string equals the user or city or contains the
        // password in plain text.
        Assert.DoesNotContain(store.Values.Values, v => v is string s && (s.Contains("Pasta2024!") || s == "100234" || s == "1001"));

        var read = LoginData.GetLoginData();
        Assert.Equal(("100234", "Pasta2024!", "1001", "dG9rZW4="), (read.Username, read.Password, read.CityCode, read.Token));
        Assert.Equal("False", PreferencesHelper.GetValue("spid"));

        LoginData.SetLoginData("100235", null, "1001", "x", "False");   // no password given: the saved one stays
        Assert.Equal("Pasta2024!", PreferencesHelper.GetValue("password"));

        LoginData.ClearLoginData();
        Assert.Null(LoginData.GetLoginData().Username);
        Assert.Null(PreferencesHelper.GetValue("token"));
    }

    [Theory]
    [InlineData("2024-03-05", 2024, 3, 5, 0, 0)]
    [InlineData("2024-03-05T10:20:30", 2024, 3, 5, 10, 20)]
    [InlineData("05/03/2024", 2024, 3, 5, 0, 0)]
    [InlineData("05/03/2024 10:20:30", 2024, 3, 5, 10, 20)]
    [InlineData("2024/03/05", 2024, 3, 5, 0, 0)]
    public void DateUtilities_ParseDayFirstAndIsoDates_WhateverTheCulture(string text, int y, int m, int d, int h, int min)
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // en-US would read 05/03/2024 as May 3, and the expected values require March 5.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");   // month-first: must not change the reading
            var date = DateUtilities.ParseGregorianCalendar(text);
            // Seconds are taken from the parsed value itself, so only year to minute are checked.
            Assert.Equal(new DateTime(y, m, d, h, min, date.Second), date);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
