/*
 * Indonesian user-facing message strings, held as constants on a MonoBehaviour. They are read
 * through the type name, so no instance needs to exist in a scene.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class MessageManager : MonoBehaviour
    {
        public const string MenungguResponServer = "Menunggu respon server...";
        
        public const string MengecekKoneksi = "Mengecek koneksi...";

        public const string RoomNotFound = "Room tidak ditemukan";

        public const string GemNotEnough = "Gem tidak cukup";

        public const string Rejoin = "Status anda sedang dalam permainan, Sedang dalam proses rejoin";

        public const string SelectBetFailedGemNotEnough =
            "Pemilihan taruhan gem gagal, ada player yang gemnya tidak mencukupi";

        public const string SelectBetFailedGemPlayerReady =
            "Pemilihan taruhan gem gagal, ada player yang sudah ready";

        /// <summary>
        /// The minimum of 50 gems appears only inside this text, so a change to that amount must be
        /// made here by hand.
        /// </summary>
        public const string GemNotEnoughCreateRoom = "Gem tidak cukup, dibutuhkan minimal 50 gem";

        public const string GameIsPlayed = "Permainan sedang berlangsung";

        public const string RoomFull = "Room penuh";

        public const string RequestFail = "Request Gagal";

        public const string SetSeatIndexFailed = "Request Gagal, Kamu dalam keadaan ready";

        public const string GameIsDone = "Rejoin gagal, game telah selesai";
    }
}
