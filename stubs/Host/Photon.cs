// Stand-in for Photon PUN: the room state and network views; offline, a networked destroy is a local one.
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        // False (offline) unless a test or the example's --online sets it.
        public static bool InRoom { get; set; }

        public static void Destroy(GameObject targetGo)
        {
            Object.Destroy(targetGo);
        }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; set; }
        public bool IsMine { get; set; } = true;

        // The live view with that id, else null.
        public static PhotonView Find(int viewID)
        {
            foreach (var view in FindObjectsOfType<PhotonView>())
                if (view.ViewID == viewID) return view;
            return null;
        }
    }
}
