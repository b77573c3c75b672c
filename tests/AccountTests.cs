using Xunit;

public class AccountTests
{
    [Fact]
    public void RegisterOpensTheLobby_AnEmailInUseOrAnEmptyFieldIsRefused()
    {
        var duel = new Duel();
        // Registering with only an e-mail leaves the password empty, which the backend refuses, so
        // player 1 stays in LoginScene with a failure message.
        duel.Run("1 emailInputField one@example.com", "1 Register", "wait 0.2");
        Assert.StartsWith("Registration failed: ", duel.Text(1, "feedbackText"));
        Assert.Equal("[1] LoginScene", duel.Scene(1));

        // SignIn fills in the default password "secret" and presses Register, so this creates the
        // account that the later steps reuse.
        duel.SignIn(1, "one@example.com");
        Assert.Equal("[1] LobbyScene", duel.Scene(1));

        // A second registration of the same address, from player 2, is refused because the address
        // is already taken.
        duel.SignIn(2, "one@example.com", "other");
        Assert.Contains("Registration failed: ", duel.Show(2));
        Assert.Equal("[2] LoginScene", duel.Scene(2));
    }

    [Fact]
    public void LoginWithTheRightPasswordOpensTheLobby_AWrongOneIsRefused()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com", "right");
        // The button argument switches SignIn from registering to logging in to the account player
        // 1 made.
        duel.SignIn(2, "one@example.com", "wrong", "Login");
        Assert.StartsWith("Login failed: ", duel.Text(2, "feedbackText"));
        Assert.Equal("[2] LoginScene", duel.Scene(2));

        duel.SignIn(2, "one@example.com", "right", "Login");
        Assert.Equal("[2] LobbyScene", duel.Scene(2));
    }

    [Fact]
    public void FirebaseIsReadyInTheLoginScene()
    {
        string printed = new Duel().Run("wait 0.1");

        Assert.Contains("[1] Firebase is ready", printed);
        Assert.Contains("[2] Firebase is ready", printed);
    }

    [Fact]
    public void TheLobbyShowsTheUserIdAndTheRecordFromTheDatabase()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");
        string userId = duel.Text(1, "usernameText");
        // A new account has no record in the database, and the lobby shows it as zero wins and
        // zero losses.
        Assert.Contains("historyText \"Wins: 0\nLosses: 0\"", duel.Show(1));

        // Writing the record straight into the backend changes nothing on screen until the lobby
        // is opened again, hence the logout and fresh login.
        duel.Match.Firebase.Set($"users/{userId}/Win", 2);
        duel.Match.Firebase.Set($"users/{userId}/Lose", 1);
        duel.Run("1 logoutButton", "wait 0.1");
        duel.SignIn(1, "one@example.com", button: "Login");

        // The backend makes the id from the first 28 characters of a Guid in its "N" format, which
        // is lowercase hex.
        Assert.Matches("^[0-9a-f]{28}$", userId);
        Assert.Equal(userId, duel.Text(1, "usernameText"));
        Assert.Contains("historyText \"Wins: 2\nLosses: 1\"", duel.Show(1));
    }

    [Fact]
    public void ChangingTheNameSavesItToTheProfileAndTheDatabase_AnEmptyNameIsRefused()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");
        string userId = duel.Text(1, "usernameText");
        Assert.Null(duel.Shown(1, "changeUsernameInput"));

        // Confirming with the input left empty logs an error, keeps the shown name and writes no
        // username to the database.
        Assert.Contains("Error: Username cannot be empty.", duel.Run("1 changeUsernameButton", "1 confirmChangeButton", "wait 0.1"));
        Assert.Equal(userId, duel.Text(1, "usernameText"));
        Assert.Null(duel.Match.Firebase.Get($"users/{userId}/username"));

        duel.Run("1 changeUsernameInput Ann", "1 confirmChangeButton", "wait 0.1");
        Assert.Equal("Ann", duel.Text(1, "usernameText"));
        Assert.Null(duel.Shown(1, "changeUsernameInput"));
        Assert.Equal("Ann", duel.Match.Firebase.Get($"users/{userId}/username"));

        duel.Run("1 logoutButton", "wait 0.1");
        duel.SignIn(1, "one@example.com", button: "Login");
        Assert.Equal("Ann", duel.Text(1, "usernameText"));
    }

    [Fact]
    public void LogoutReturnsToTheLoginScene()
    {
        var duel = new Duel();
        duel.SignIn(1, "one@example.com");

        duel.Run("1 logoutButton", "wait 0.1");

        Assert.Equal("[1] LoginScene", duel.Scene(1));
    }
}
