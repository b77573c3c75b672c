// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Auth, Firebase.Database, Firebase.Extensions): the calls
// the game makes, answered by the shared FirebaseBackend stand-in of this run.
using System;
using System.Threading.Tasks;
using Stubs.Server;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        // Stand-in's own: the backend of this run, set by the host before the first scene.
        public static FirebaseBackend Backend;

        public static FirebaseApp DefaultInstance { get; } = new();

        /// <summary>
        /// Resolves to Available at once; the stub has no other status, unlike the SDK, which can
        /// report unavailable dependencies.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        // The continuation runs in a later frame, on the engine's main thread.
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            task.ContinueWith(continuation, TaskScheduler.FromCurrentSynchronizationContext());
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new();

        public FirebaseUser CurrentUser { get; private set; }

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password) =>
            SignIn(() => FirebaseApp.Backend.Register(email, password));

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password) =>
            SignIn(() => FirebaseApp.Backend.SignIn(email, password));

        public void SignOut() => CurrentUser = null;

        Task<AuthResult> SignIn(Func<string> account)
        {
            try
            {
                CurrentUser = new FirebaseUser { UserId = account() };
                return Task.FromResult(new AuthResult { User = CurrentUser });
            }
            catch (Exception e)
            {
                return Task.FromException<AuthResult>(e);
            }
        }
    }

    public class AuthResult
    {
        public FirebaseUser User { get; internal set; }
    }

    public class UserProfile
    {
        public string DisplayName { get; set; }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName => FirebaseApp.Backend.GetDisplayName(UserId);

        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            FirebaseApp.Backend.SetDisplayName(UserId, profile.DisplayName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing, unlike the SDK. DisplayName here is read from the backend on each access,
        /// so there is nothing to refresh.
        /// </summary>
        public Task ReloadAsync() => Task.CompletedTask;
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new();

        public DatabaseReference RootReference { get; } = new("");
    }

    public class DatabaseReference
    {
        readonly string path;

        internal DatabaseReference(string path) => this.path = path;

        public DatabaseReference Child(string pathString) => new(path == "" ? pathString : path + "/" + pathString);

        public Task SetValueAsync(object value)
        {
            FirebaseApp.Backend.Set(path, value);
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync() => Task.FromResult(new DataSnapshot { Value = FirebaseApp.Backend.Get(path) });

        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction) =>
            Task.FromResult(new DataSnapshot
            {
                Value = FirebaseApp.Backend.Transaction(path, value =>
                {
                    var data = new MutableData { Value = value };
                    // The TransactionResult that is returned is ignored and data.Value is written
                    // back anyway, unlike the SDK, where returning TransactionResult.Abort()
                    // cancels the write.
                    transaction(data);
                    return data.Value;
                })
            });
    }

    public class DataSnapshot
    {
        public object Value { get; internal set; }
        public bool Exists => Value != null;
    }

    public class MutableData
    {
        public object Value { get; set; }
    }

    public class TransactionResult
    {
        public static TransactionResult Success(MutableData resultData) => new();
    }
}
