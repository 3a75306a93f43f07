/*
 * Checks the Locker's lock code, how a tried unlock key is kept per application ID, its behaviour
 * without the registration and policy servers, and its text encryption and XML repair. Fresh GUIDs
 * keep one test's kept keys away from the others. The assembly attribute turns off parallel runs
 * for every test class here, since they share static server state.
 */
using System;
using SoftwareLock;
using SoftwareLock.AppPolicyInfoService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public class SoftwareLockTests
    {
        private static Locker NewLocker(string appID)
        {
            return new Locker("ZaldavexSoftware", Guid.NewGuid().ToString(), appID, "Test application", new NativeLock[0]);
        }

        [Fact]
        public void LockCodeIsTheSameOnEveryCallAndForEveryLocker()
        {
            var locker = NewLocker(Guid.NewGuid().ToString());
            string code = locker.GetLockCode();
            Assert.Matches("^[0-9]{10}$", code);
            Assert.Equal(code, locker.GetLockCode());
            // A locker with another application ID must still give the same ten digits.
            Assert.Equal(code, NewLocker(Guid.NewGuid().ToString()).GetLockCode());
        }

        [Fact]
        public void WrongKeyIsRefusedAndKeptForTheNextLockerOfTheApplication()
        {
            string appID = Guid.NewGuid().ToString();
            Assert.False(NewLocker(appID).UnLock("1234567890"));
            // A new locker for the same application ID sees the refused key, while an unused ID
            // starts with an empty key.
            Assert.Equal("1234567890", NewLocker(appID).UnLockKey);
            Assert.Equal("", NewLocker(Guid.NewGuid().ToString()).UnLockKey);
        }

        [Fact]
        public void WithoutTheRegistrationServerTheKeptKeyDecidesAndTheLockStaysClosed()
        {
            string appID = Guid.NewGuid().ToString();
            NewLocker(appID).UnLock("0000000000");
            var locker = NewLocker(appID);
            Assert.True(locker.IsLocked());
            Assert.Equal("0000000000", locker.UnLockKey);
        }

        [Fact]
        public void WithoutThePolicyServerNoApplicationIsLoadedOrUnlocked()
        {
            Locker.LoadAppsLocks(Guid.NewGuid());
            Assert.Empty(Locker.AppLockers);
            Assert.Null(Locker.GetUnlockedLocker());
        }

        [Fact]
        public void EncryptionGivesBackTheTextAndCorrectXmlEscapesBareAmpersands()
        {
            Assert.Equal("Ελληνικά & text", Locker.Decrypt(Locker.Encrypt("Ελληνικά & text")));
            // A bare ampersand becomes &amp;, while the existing &lt; entity is left as it is.
            Assert.Equal("<a b=\"fish &amp; chips &lt;\"/>", Locker.CorrectXml("<a b=\"fish & chips &lt;\"/>"));
        }
    }
}
