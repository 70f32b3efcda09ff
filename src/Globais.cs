/*
 * Holds static state shared across scenes, such as names, car color, turbo reserve, game state and
 * the ghost replay. GhostCallback parses a downloaded ghost as a float score, a float interval,
 * then serialized replay objects. It stores these in the statics and hands them to the Recorder on
 * Prisma if that object exists. A score of -1 with an empty replay means no ghost.
 */
using System;
using UnityEngine;
using System.IO;

[Serializable]
public class Globais : MonoBehaviour
{
    public static string userName = string.Empty;
    public static string ghostName = string.Empty;
    public static Color prismaColor = new Color(0f, 0f, 0f, 0f);
    public static ReplayObject[] ghostReplay = new ReplayObject[0];
    public static float ghostScore = -1;
    public static float ghostInterval;
    /// <summary>
    /// Current game state; the constants below are its values, and 1 is LOADING.
    /// </summary>
    public static int estado = 1;
    public static float turboMax = 100;
    /// <summary>
    /// The reserve starts full; Car drains it and clamps it within 0 to turboMax.
    /// </summary>
    public static float turbo = turboMax;
    public static bool replay = false;
    public static int webWidth;
    public static int webHeight;
    public static int fsWidth;
    public static int fsHeight;
    public static int LOADING = 1;
    public static int FADING_INTRO = 2;
    public static int FADING_MENU = 3;
    public static int FADING_MENU_IN = 4;
    public static int FADING_MENU_OUT = 5;
    public static int FADING_COR = 6;
    public static int FADING_COR_IN = 7;
    public static int FADING_COR_OUT = 8;
    public static int INTRO = 9;
    public static int FADING_COR_SOME_PRETO = 10;
    public static int FADING_PLAY = 11;
    public static int FADING_PLAY_OUT = 12;
    public static int FADING_GAME_OVER = 13;
    public static int IN_3 = 14;
    public static int OUT_3 = 15;
    public static int CHANGE_3 = 16;
    public static int IN_2 = 17;
    public static int OUT_2 = 18;
    public static int CHANGE_2 = 19;
    public static int IN_1 = 20;
    public static int OUT_1 = 21;
    public static int CHANGE_1 = 22;
    public static int IN_GO = 23;
    public static int OUT_GO = 24;
    public static int CHANGE_GO = 25;
    public static int INTERFACE_IN = 26;
    public static int PLAY = 27;
    public static int ESTADO_3 = 28;
    public static int ESTADO_2 = 29;
    public static int ESTADO_1 = 30;
    public static int ESTADO_GO = 31;
    public static int INTERFACE = 32;
    public static int PRISMA = 33;

    public static void GhostCallback(byte[] res, string err)
    {
        GameObject prisma = GameObject.Find("Prisma");
        // Se ouver algum erro na transmissão, indicar para a engine que não há ghost existente.
        if (err != null)
        {
            ghostReplay = new ReplayObject[0];
            ghostScore = -1;
            if (prisma != null) (prisma.GetComponent(typeof(Recorder)) as Recorder).SetGhost(-1, ghostReplay, ghostInterval);
            return;
        }
        // Caso o ghost não exista
        if (res.Length < 8)
        {
            ghostReplay = new ReplayObject[0];
            ghostScore = -1;
            if (prisma != null) (prisma.GetComponent(typeof(Recorder)) as Recorder).SetGhost(-1, ghostReplay, ghostInterval);
            return;
        }
        // Recebe os 4 bytes da pontuação.
        var scoreBuffer = new byte[4];
        // Recebe os 4 bytes do intervalo.
        var intervalBuffer = new byte[4];
        // Only the 8-byte header is read here; the replay data after it is decoded separately.
        var memoryStream = new MemoryStream(res, 0, 8);
        memoryStream.Read(scoreBuffer, 0, 4);
        memoryStream.Read(intervalBuffer, 0, 4);
        // BitConverter uses the machine's byte order, so the sender must write the floats in that
        // same order.
        ghostScore = BitConverter.ToSingle(scoreBuffer,0);
        ghostInterval = BitConverter.ToSingle(intervalBuffer,0);

        // Desserializa os objetos 'Replay' seguintes.
        ghostReplay = ReplaySerializer.ReplayObjectArrayFromByteArray(res,8,res.Length - 8);
        // The statics stay filled without a Prisma object, so a later scene can read them.
        if (prisma != null) (prisma.GetComponent(typeof(Recorder)) as Recorder).SetGhost(ghostScore, ghostReplay, ghostInterval);
        return;
    }

    public void Main()
    {
    }
}
