// Stand-in for the VK social network, a sign-in service that cannot be reached here. It keeps in
// memory what whoever sets up the world (the example, a test) seeds: the accounts, the account
// signed in on this device, the groups' members and the invites sent. Sign-in, sign-out, user
// lookup, membership check, join and invite act on that data.
using System.Collections.Generic;
using UnityEngine;

namespace Vk
{
    public static class VkService
    {
        public class User
        {
            public long Id;
            public string FirstName;
            public string LastName;
            public Sprite Avatar;
        }

        private static readonly Dictionary<long, User> users = new Dictionary<long, User>();
        private static readonly Dictionary<long, HashSet<long>> groupMembers = new Dictionary<long, HashSet<long>>();
        private static long deviceAccount;
        private static long signedIn;

        /// <summary>The ids of the users invited to the game.</summary>
        public static readonly List<long> Invites = new List<long>();

        public static void AddUser(long id, string firstName, string lastName)
        {
            users[id] = new User { Id = id, FirstName = firstName, LastName = lastName, Avatar = new Sprite("avatar" + id) };
        }

        public static void SetDeviceAccount(long id)
        {
            deviceAccount = id;
        }

        public static void AddMember(long groupId, long userId)
        {
            if (!groupMembers.ContainsKey(groupId))
                groupMembers[groupId] = new HashSet<long>();
            groupMembers[groupId].Add(userId);
        }

        public static void Clear()
        {
            users.Clear();
            groupMembers.Clear();
            Invites.Clear();
            deviceAccount = 0;
            signedIn = 0;
        }

        /// <summary>Signs in this device's account; returns its id, or 0 when the device has none.</summary>
        public static long Login()
        {
            signedIn = deviceAccount;
            return signedIn;
        }

        public static void Logout()
        {
            signedIn = 0;
        }

        public static User GetUser(long id)
        {
            return users.TryGetValue(id, out User user) ? user : null;
        }

        public static bool IsMember(long groupId, long userId)
        {
            return groupMembers.TryGetValue(groupId, out HashSet<long> members) && members.Contains(userId);
        }

        /// <summary>Joins the signed-in user to the group; false when nobody is signed in.</summary>
        public static bool Join(long groupId)
        {
            if (signedIn == 0)
                return false;
            AddMember(groupId, signedIn);
            return true;
        }

        /// <summary>Invites a user to the game from the signed-in account, if there is one.</summary>
        public static void SendInvite(long userId)
        {
            if (signedIn != 0)
                Invites.Add(userId);
        }
    }
}
