// Stand-in for Photon PUN with one local client: PhotonNetwork, PhotonView (its RPC to All runs the
// named [PunRPC] method on the view's GameObject at once, with the local player as sender),
// PhotonMessageInfo and the Player of Photon Realtime.
using System;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget { All }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public readonly struct PhotonMessageInfo
    {
        public readonly Player Sender;

        public PhotonMessageInfo(Player sender) => Sender = sender;
    }

    public static class PhotonNetwork
    {
        public static Player LocalPlayer { get; internal set; }
        public static bool IsMasterClient => LocalPlayer != null && LocalPlayer.IsMasterClient;
    }

    public class PhotonView : MonoBehaviour
    {
        private static int lastViewID;

        public int ViewID { get; private set; }
        public Player Owner { get; private set; }
        public bool IsMine => Owner != null && Owner == PhotonNetwork.LocalPlayer;

        private void Awake() => ViewID = ++lastViewID;

        public void TransferOwnership(Player newOwner) => Owner = newOwner;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer);
            bool found = false;
            foreach (MonoBehaviour component in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                 .Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC))))
                    {
                        object[] args = method.GetParameters().Length > parameters.Length ? parameters.Append(info).ToArray() : parameters;
                        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
                        found = true;
                    }
                }
            }
            if (!found) Debug.LogError($"PhotonView with ID {ViewID} has no RPC method '{methodName}'.");
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        internal Player(bool isMasterClient) => IsMasterClient = isMasterClient;

        public bool IsMasterClient { get; }
    }
}
