/*
 * Draws the race HUD with Unity's immediate-mode GUI and runs the countdown before the race. Start
 * fills the two 15-frame flame arrays and sets Globais.estado to FADING_PLAY. From there, Update
 * and the GUIFade coroutine move that shared state through a fade from black, then the 3, 2, 1 and
 * go images, then an interface fade-in that ends in PLAY with physics turned on for the Prisma
 * object. OnGUI reads the same state to choose what to draw; in PLAY it shows lap times, feedback
 * panels, settings buttons, the turbo flame and a challenge box that loads rankings and replays
 * through ServerConnection coroutines. TerminouVolta, RegistrouVolta, MelhorVolta and BaixouGhost
 * take lap, ranking and ghost results and store them as strings for OnGUI.
 */
using System; 
using UnityEngine; 
using System.Collections;
[System.Serializable]
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Static, so the blur choice outlives a scene reload; Start applies it again to the new
    /// camera.
    /// </summary>
    private static bool blurOff = false;
    /// <summary>
    /// Static, flipped by the Ctrl/Cmd+Shift+Alt+F chord in Update.
    /// </summary>
    public static bool showFPS = false;

    public Texture2D imgPreta;
    public Texture2D imgBtn;
    /// <summary>
    /// True while the challenge name field is being edited; the game is then paused at timeScale 0,
    /// and lastTimeScale holds the value to restore.
    /// </summary>
    public bool foco = false;
    public float lastTimeScale;

    public GUIStyle btnTampao;
    public GUIStyle GuiStyleMenu;
    public GUIStyle GuiStyleMenuD;
    public GUIStyle GuiStyleMenuDBig;
    public GUIStyle GuiStyleMenuDBranco;
    public GUIStyle GuiStyleMenuVerde;
    public GUIStyle GuiStyleMenuVermelho;
    public Texture2D img3;
    public Texture2D img2;
    public Texture2D img1;
    public Texture2D imgAcelera;
    public Texture2D imgMancha;

    public Texture2D fogo0;
    public Texture2D fogo1;
    public Texture2D fogo2;
    public Texture2D fogo3;
    public Texture2D fogo4;
    public Texture2D fogo5;
    public Texture2D fogo6;
    public Texture2D fogo7;
    public Texture2D fogo8;
    public Texture2D fogo9;
    public Texture2D fogo10;
    public Texture2D fogo11;
    public Texture2D fogo12;
    public Texture2D fogo13;
    public Texture2D fogo14;
    public Texture2D pontaFogo0;
    public Texture2D pontaFogo1;
    public Texture2D pontaFogo2;
    public Texture2D pontaFogo3;
    public Texture2D pontaFogo4;
    public Texture2D pontaFogo5;
    public Texture2D pontaFogo6;
    public Texture2D pontaFogo7;
    public Texture2D pontaFogo8;
    public Texture2D pontaFogo9;
    public Texture2D pontaFogo10;
    public Texture2D pontaFogo11;
    public Texture2D pontaFogo12;
    public Texture2D pontaFogo13;
    public Texture2D pontaFogo14;

    public GUIStyle blurOnStyle;
    public GUIStyle blurOffStyle;
    public GUIStyle fullscreenOnStyle;
    public GUIStyle fullscreenOffStyle;
    public GUIStyle homeStyle;
    public GUIStyle restartStyle;

    private string voltaAtual = "00:00.000";
    /// <summary>
    /// Static, so the last finished lap still shows after the restart button reloads the scene.
    /// </summary>
    private static string voltaAnterior = "00:00.000";
    private string voltaMelhor = "00:00.000";
    private string voltaGhost = "00:00.000";
    /// <summary>
    /// Text of the lap feedback panel and its signed difference from the ghost, set by
    /// TerminouVolta.
    /// </summary>
    private string feedbackVoltaAtual = "00:00.000";
    private string feedbackDiferenca = "00:00.000";
    private int feedbackPosicao = 0;
    /// <summary>
    /// Seconds left on the lap panel and the ranking panel; each panel is drawn while its value is
    /// zero or above.
    /// </summary>
    private float timeVolta = 0;
    private float timePosicao = 0;
    private float currentInterval = 10;
    /// <summary>
    /// -1 means faster than the ghost (green), 1 means not faster (red), 0 means there is no ghost
    /// and no difference panel.
    /// </summary>
    private int melhorouTempo = 0;

    public Texture2D[] animFrames;
    public Texture2D[] animFramesPonta;
    /// <summary>
    /// Fifteen frames at 30 per second make the flame loop every half second.
    /// </summary>
    private int framesPerSecond = 30;
    private int index;
    /// <summary>
    /// Copied into GUI.color's alpha on every OnGUI call; GUIFade animates it for the fades.
    /// </summary>
    private float guiAlpha = 1;

    /// <summary>
    /// FPS counter: accum sums per-frame rates and frames counts them until timeleft runs out, then
    /// their average becomes fpsText.
    /// </summary>
    private int fpsUpdateInterval = 1;
    private float accum = 0f;
    private int frames = 0;
    private float timeleft;
    private string fpsText = String.Empty;

    /// <summary>
    /// Holds the typed name, or "Carregando" while a replay loads. Equal to the player's own name,
    /// the Desafiar button opens the ranking list instead of loading a ghost.
    /// </summary>
    private string Desafiar = Globais.userName;
    /// <summary>
    /// Set by RankCallback once Registros is filled. The ranking list appears only when this and
    /// estadoDesafiar are both true.
    /// </summary>
    private bool RankingRetorno = false;
    public string Scores;
    /// <summary>
    /// Flat list of alternating entries: name at even indices, formatted time at odd ones.
    /// </summary>
    public UnityScript.Lang.Array Registros;
    public GUIStyle GuiStyleMenuBtnGhost;

    private bool estadoDesafiar = false;

    private int maxLenghtInput = 10;

    public Recorder recorder;

    public void Start()
    {
        // Time.timeScale and the static fields survive scene loads, so the saved blur setting is
        // applied again and any pause left from the previous scene is cleared.
        SetBlur(blurOff);    

        Time.timeScale = 1.0F;

        // FADING_PLAY starts the fade-and-countdown sequence that Update picks up on the next
        // frame.
        Globais.estado = Globais.FADING_PLAY;
                
        // OnGUI indexes these arrays with index modulo 15, so all 15 slots need a texture.
        this.animFrames = new Texture2D[15];
        this.animFrames[0] = fogo0;
        this.animFrames[1] = fogo1;
        this.animFrames[2] = fogo2;
        this.animFrames[3] = fogo3;
        this.animFrames[4] = fogo4;
        this.animFrames[5] = fogo5;
        this.animFrames[6] = fogo6;
        this.animFrames[7] = fogo7;
        this.animFrames[8] = fogo8;
        this.animFrames[9] = fogo9;
        this.animFrames[10] = fogo10;
        this.animFrames[11] = fogo11;
        this.animFrames[12] = fogo12;
        this.animFrames[13] = fogo13;
        this.animFrames[14] = fogo14;

        this.animFramesPonta = new Texture2D[15];
        this.animFramesPonta[0] = pontaFogo0;
        this.animFramesPonta[1] = pontaFogo1;
        this.animFramesPonta[2] = pontaFogo2;
        this.animFramesPonta[3] = pontaFogo3;
        this.animFramesPonta[4] = pontaFogo4;
        this.animFramesPonta[5] = pontaFogo5;
        this.animFramesPonta[6] = pontaFogo6;
        this.animFramesPonta[7] = pontaFogo7;
        this.animFramesPonta[8] = pontaFogo8;
        this.animFramesPonta[9] = pontaFogo9;
        this.animFramesPonta[10] = pontaFogo10;
        this.animFramesPonta[11] = pontaFogo11;
        this.animFramesPonta[12] = pontaFogo12;
        this.animFramesPonta[13] = pontaFogo13;
        this.animFramesPonta[14] = pontaFogo14;
    }

    public void SetBlur(bool off)
    {
        // blurOff holds the button state: true turns the camera's MotionBlur component off.
        blurOff = off;

        // The camera and component are looked up by name on each call, so the scene needs an
        // object called "Main Camera" with a MotionBlur component.
        if (off)
            ((Behaviour)GameObject.Find("Main Camera").GetComponent("MotionBlur")).enabled = false;
        else
            ((Behaviour)GameObject.Find("Main Camera").GetComponent("MotionBlur")).enabled = true;
    }

    public void SetFullscreen(bool fs)
    {
        // Switches between the full-screen and windowed sizes stored in Globais.
        if (fs)
            Screen.SetResolution(Globais.fsWidth, Globais.fsHeight, true);
        else
            Screen.SetResolution(Globais.webWidth, Globais.webHeight, false);
    }

    public void OnGUI()
    {
        // An empty field drawn off-screen under the name "nada". Focusing it takes keyboard focus
        // away from the challenge field without any visible change.
        GUI.SetNextControlName("nada");
        GUI.TextField(new Rect(-100, -100, 100, 15), string.Empty, 0, GuiStyleMenuBtnGhost);

        if (showFPS)
            GUI.Label(new Rect(Screen.width / 2 - 50, 0, 100, 20), fpsText + " FPS");

        // The countdown images and the whole HUD fade through this one alpha.
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, guiAlpha);

        // Black cover during the opening fade and during the game-over fade.
        if (Globais.estado == Globais.FADING_PLAY || Globais.estado == Globais.FADING_PLAY_OUT || Globais.estado == Globais.FADING_GAME_OVER)
        {
            GUI.DrawTexture(new Rect(0, 0, 2048, 2048), imgPreta);
        }
        else if (Globais.estado == Globais.IN_3 || Globais.estado == Globais.OUT_3 || Globais.estado == Globais.CHANGE_3)
        {
            // Each countdown image is centred horizontally, shifted 5 px right, and its top edge
            // sits a quarter of the image's height above a quarter of the screen's height.
            GUI.Label(new Rect(Screen.width / 2 - img3.width / 2 + 5, Screen.height / 4 - img3.height / 4, img3.width, img3.height), img3);
        }
         else if (Globais.estado == Globais.IN_2 || Globais.estado == Globais.OUT_2 || Globais.estado == Globais.CHANGE_2)
        {
            GUI.Label(new Rect(Screen.width / 2 - img2.width / 2 + 5, Screen.height / 4 - img2.height / 4, img2.width, img2.height), img2);
        }
         else if (Globais.estado == Globais.IN_1 || Globais.estado == Globais.OUT_1 || Globais.estado == Globais.CHANGE_1)
        {
            GUI.Label(new Rect(Screen.width / 2 - img1.width / 2 + 5, Screen.height / 4 - img1.height / 4, img1.width, img1.height), img1);
        }
         else if (Globais.estado == Globais.IN_GO || Globais.estado == Globais.OUT_GO || Globais.estado == Globais.CHANGE_GO)
        {
            GUI.Label(new Rect(Screen.width / 2 - imgAcelera.width / 2 + 15, 
                Screen.height / 4 - imgAcelera.height / 4, imgAcelera.width + 100, imgAcelera.height), imgAcelera);
        }
         else if (Globais.estado == Globais.INTERFACE_IN || Globais.estado == Globais.PLAY)
        {
            // While the name is being edited, a style-only button covers everything to the right
            // of x = 270; clicking there ends editing, drops focus and resumes time.
            if (foco && GUI.Button(new Rect(270, 0, Screen.width - 270, Screen.height), "", GuiStyleMenuDBig))
            {
                GUI.FocusControl("nada");
                foco = false;
                Time.timeScale = lastTimeScale;
            }

            #region FEEDBACK VOLTA E POSIÇÃO
            // timeVolta and timePosicao are set to currentInterval when a lap ends or is
            // registered. They count down here on the repaint event, which comes once a frame, so
            // each feedback panel shows for that many seconds of game time.
            if (timeVolta >= 0)
            {
                // Subtracting only on Repaint counts down once a frame even though OnGUI runs
                // several times a frame. With currentInterval 10 the panel stays about ten
                // seconds.
                if (Event.current.type == EventType.Repaint)
                    timeVolta -= Time.deltaTime;

                GUI.Label(new Rect(Screen.width / 2 - 100, 40, 200, imgMancha.height), feedbackVoltaAtual, GuiStyleMenuDBig);

                // Green for a lap faster than the ghost, red otherwise; with no ghost (0) only the
                // lap time shows.
                if (melhorouTempo == -1)
                {
                    GUI.Label(new Rect(Screen.width / 2 - 70, 70, imgMancha.width, imgMancha.height), imgMancha);
                    GUI.Label(new Rect(Screen.width / 2 - 55, 80, 150, imgMancha.height), "Desafio", GuiStyleMenu);
                    GUI.Label(new Rect(Screen.width / 2 - 5, 80, 150, imgMancha.height), feedbackDiferenca, GuiStyleMenuVerde);
                }
                else if (melhorouTempo == 1)
                {
                    GUI.Label(new Rect(Screen.width / 2 - 70, 70, imgMancha.width, imgMancha.height), imgMancha);
                    GUI.Label(new Rect(Screen.width / 2 - 55, 80, 150, imgMancha.height), "Desafio", GuiStyleMenu);
                    GUI.Label(new Rect(Screen.width / 2 - 5, 80, 150, imgMancha.height), feedbackDiferenca, GuiStyleMenuVermelho);
                }
            }

            if (timePosicao >= 0)
            {
                if (Event.current.type == EventType.Repaint)
                    timePosicao -= Time.deltaTime;

                GUI.Label(new Rect(Screen.width - 180, 92, imgMancha.width + 40, imgMancha.height + 10), imgMancha);
                GUI.Label(new Rect(Screen.width - 210, 105, 150, imgMancha.height), "Lugar no ranking: ", GuiStyleMenuDBranco);
                GUI.Label(new Rect(Screen.width - 55, 105, 30, imgMancha.height), feedbackPosicao.ToString(), GuiStyleMenuVerde);
            }
            #endregion
                        
            #region INTERFACE PRINCIPAL
            // Home loads the "Menu" scene and restart reloads "Prisma"; both leave Time.timeScale
            // as it is, which Start resets.
            if (GUI.Button(new Rect(Screen.width - 42, Screen.height - 42, 32, 32), "", homeStyle))
                Application.LoadLevel("Menu");

            if (GUI.Button(new Rect(Screen.width - 74, Screen.height - 42, 32, 32), "", restartStyle))
                Application.LoadLevel("Prisma");

            // Each button shows the action it performs, so the style is the opposite of the
            // current state.
            if (!blurOff)
            {
                if (GUI.Button(new Rect(Screen.width - 106, Screen.height - 42, 32, 32), "", blurOffStyle))
                {
                    SetBlur(true);
                }
            }
            else
            {
                if (GUI.Button(new Rect(Screen.width - 106, Screen.height - 42, 32, 32), "", blurOnStyle))
                {
                    SetBlur(false);
                }
            }
            
            // Reads Screen.fullScreen live, so a change made outside this menu also shows the
            // right button.
            if (!Screen.fullScreen)
            {
                if (GUI.Button(new Rect(Screen.width - 138, Screen.height - 42, 32, 32), "", fullscreenOnStyle))
                {
                    SetFullscreen(true);                    
                }
            }
            else
            {
                if (GUI.Button(new Rect(Screen.width - 138, Screen.height - 42, 32, 32), "", fullscreenOffStyle))
                {
                    SetFullscreen(false);                    
                }
            }

            // Four backing images stacked 20 px apart hold the ghost, best, previous and current
            // lap rows.
            GUI.Label(new Rect(Screen.width - 170, 5 - 3, imgMancha.width, imgMancha.height), imgMancha);
            GUI.Label(new Rect(Screen.width - 170, 25 - 3, imgMancha.width, imgMancha.height), imgMancha);
            GUI.Label(new Rect(Screen.width - 170, 45 - 3, imgMancha.width, imgMancha.height), imgMancha);
            GUI.Label(new Rect(Screen.width - 170, 65 - 3, imgMancha.width, imgMancha.height), imgMancha);

            GUI.Label(new Rect(Screen.width - 155, 13, imgMancha.width, imgMancha.height), "Desafio", GuiStyleMenu);
            GUI.Label(new Rect(Screen.width - 155, 33, imgMancha.width, imgMancha.height), "Melhor", GuiStyleMenu);
            GUI.Label(new Rect(Screen.width - 155, 53, imgMancha.width, imgMancha.height), "Anterior", GuiStyleMenu);
            GUI.Label(new Rect(Screen.width - 155, 73, imgMancha.width, imgMancha.height), "Atual", GuiStyleMenu);

            GUI.Label(new Rect(Screen.width - 93, 13, 58, imgMancha.height), voltaGhost, GuiStyleMenuD);
            GUI.Label(new Rect(Screen.width - 93, 33, 58, imgMancha.height), voltaMelhor, GuiStyleMenuD);
            GUI.Label(new Rect(Screen.width - 93, 53, 58, imgMancha.height), voltaAnterior, GuiStyleMenuD);
            GUI.Label(new Rect(Screen.width - 93, 73, 58, imgMancha.height), voltaAtual, GuiStyleMenuD);

            //DESAFIO RANKING
            GUI.BeginGroup(new Rect(10, 5, 500, 500));
            GUI.Label(new Rect(7, -2, imgMancha.width, imgMancha.height), imgMancha);

                // Input mode shows the name field and the Desafiar button; it switches to the list
                // only when the ranking was asked for and has arrived.
                if (!estadoDesafiar || !RankingRetorno)
                {
                    if (GUI.Button(new Rect(100, 10, 60, 15), "Desafiar", GuiStyleMenuBtnGhost))
                        if (Desafiar == Globais.userName)
                        {
                            // Pauses only if not already editing, so a saved timeScale of 0 never
                            // overwrites the value to resume to.
                            if (!foco)
                            {
                                foco = true;
                                GUI.FocusControl("desafiar");
                                lastTimeScale = Time.timeScale;
                                Time.timeScale = 0;
                            }
                            estadoDesafiar = true;
                            RankingRetorno = false;
                            StartCoroutine(ServerConnection.GetRank(Track.dir, new ServerConnection.DownloadTextCallback(RankCallback)));
                        }
                        else
                        {
                            // Any other name leaves editing, resumes time and asks for that
                            // player's replay on this track; BaixouGhost reports whether it
                            // loaded.
                            GUI.FocusControl("nada");
                            foco = false;
                            Time.timeScale = lastTimeScale;

                            recorder.WaitForGhost();
                            Globais.ghostName = Desafiar;
                            StartCoroutine(ServerConnection.GetReplay(Globais.ghostName, Track.dir, new ServerConnection.DownloadBinaryCallback(Globais.GhostCallback)));
                            Desafiar = "Carregando";
                        }                                                                            

                    // When not editing, the name shows as a button; clicking it pauses the game
                    // and moves focus to the field below.
                    if (!foco && GUI.Button(new Rect(20, 10, 80, 15), Desafiar, GuiStyleMenuBtnGhost))
                    {
                        foco = true;
                        GUI.FocusControl("desafiar");
                        lastTimeScale = Time.timeScale;
                        Time.timeScale = 0;
                    }

                    GUI.SetNextControlName("desafiar");
                    // The field has zero width until editing starts but stays in place so it can
                    // take focus. Input is capped at 10 characters, lowercased, and Enter's
                    // newline is removed.
                    Desafiar = GUI.TextField(new Rect(20, 10, foco ? 80 : 0, 15), Desafiar, maxLenghtInput, GuiStyleMenuBtnGhost).ToLower().Replace("\n", string.Empty);
                }

                else
                {
                    // Voltar leaves the list, resumes time and clears both flags so the next
                    // Desafiar fetches the ranking again.
                    if (GUI.Button(new Rect(100, 10, 60, 15), "Voltar", GuiStyleMenuBtnGhost))
                    {
                        GUI.FocusControl("nada");
                        foco = false;
                        Time.timeScale = lastTimeScale;                        
                        estadoDesafiar = false;
                        RankingRetorno = false;
                    }

                    // Each row uses a name and time pair; integer halving drops a trailing
                    // unpaired entry. Rows sit 26 px apart below the header.
                    for (var i = 0; i < Registros.length / 2; i++)
                    {
                        GUI.Label(new Rect(7, (i + 1) * 26 - 2, imgMancha.width, imgMancha.height), imgMancha);

                        // Picking a row loads that player's replay as the ghost and returns to
                        // input mode, where the box shows "Carregando" until BaixouGhost sets the
                        // result.
                        if (GUI.Button(new Rect(5, (i + 1) * 26 + 10, 140, 30), Registros[i * 2] + " " + Registros[i * 2 + 1], GuiStyleMenuDBranco))
                        {
                            GUI.FocusControl("nada");
                            foco = false;
                            Time.timeScale = lastTimeScale;

                            recorder.WaitForGhost();
                            Globais.ghostName = (string)Registros[i * 2];
                            StartCoroutine(ServerConnection.GetReplay((string)Registros[i * 2], Track.dir, new ServerConnection.DownloadBinaryCallback(Globais.GhostCallback)));
                            Desafiar = "Carregando";
                            estadoDesafiar = false;
                        }
                    }

                    GUI.Label(new Rect(20, 10, 80, 15), Desafiar, GuiStyleMenu);
                }

            GUI.EndGroup();

            // The clipping group grows with Globais.turbo. At turbo 50 it is 108 px wide, so only
            // the left part of the 256 px flame shows, and the tip image is drawn at x = 76.
            GUI.BeginGroup(new Rect(0, Screen.height - 118, Globais.turbo * 2.56f - 20, 128));
            GUI.Label(new Rect(0, 0, 256, 128), animFrames[index % animFrames.Length]);
            GUI.EndGroup();

            GUI.Label(new Rect(Globais.turbo * 2.56f - 52, Screen.height - 118, 64, 128), animFramesPonta[index % animFramesPonta.Length]);

            #endregion            
        }
    }

    public void RankCallback(string resultado, string erro)
    {
        // A non-null error only gets printed, so RankingRetorno stays false and the list never
        // opens for this request.
        if (erro == null)
        {
            Scores = resultado;                                                                   
                              
            // The reply is split on ';' into alternating name and seconds. For example
            // "ana;61.5;bob;70" gives two rows, with 61.5 formatted as "01:01.500".
            Registros = new UnityScript.Lang.Array(Scores.Split(';'));            
                      
            for (var i = 0; i < Registros.length / 2; i++)
            {                
                // Times are parsed with the invariant culture so the decimal point is read the
                // same under any system locale. A text that is not a number makes Convert.ToSingle
                // throw here.
                Registros[i * 2 + 1] = FormatTime(System.Convert.ToSingle(Registros[i * 2 + 1], System.Globalization.CultureInfo.InvariantCulture));
            }

            RankingRetorno = true;
        }
        else
            print("erro: " + erro);       
    }

    public void BaixouGhost(float sucesso)
    {
        // -1 marks a replay that failed to load; any other value is the ghost's lap time.
        if (sucesso != -1)
        {
            Desafiar = Globais.ghostName;
            voltaGhost = FormatTime(sucesso);                      
        }
        else
        {
            // If someone else's replay failed, the player's own replay is requested instead. When
            // the own replay fails, no further request is made, so the retries cannot loop.
            if (Globais.ghostName != Globais.userName)
            {
                Globais.ghostName = Globais.userName;
                recorder.WaitForGhost();
                StartCoroutine(ServerConnection.GetReplay(Globais.ghostName, Track.dir, new ServerConnection.DownloadBinaryCallback(Globais.GhostCallback)));                
            }               
            
            Desafiar = Globais.userName;
        }
    }

    public void TerminouVolta(float tempo)
    {
        // The finished lap becomes both the previous lap and the lap panel text, and the panel
        // timer restarts.
        voltaAnterior = FormatTime(tempo);
        timeVolta = currentInterval;
        feedbackVoltaAtual = voltaAnterior;
        
        // A ghost score of 0 or less means no ghost is loaded.
        if (Globais.ghostScore > 0)
        {
            if (tempo < Globais.ghostScore)
                melhorouTempo = -1;
            else
                melhorouTempo = 1;

            // Example: a lap of 62.3 s against a ghost of 63.0 s gives -1 and "-00:00.700". An
            // equal time counts as not faster and shows "+00:00.000".
            feedbackDiferenca = (melhorouTempo >= 0 ? "+" : "-") + FormatTime(Mathf.Abs(tempo - Globais.ghostScore));            
        }
        else
        {
            melhorouTempo = 0;
        }
    }
    public void RegistrouVolta(int posicaoNova)
    {
        // Shows the new ranking position in its own panel for currentInterval seconds.
        timePosicao = currentInterval;
        feedbackPosicao = posicaoNova;
    }

    public void MelhorVolta(float tempo)
    {
        // A negative time means no best lap yet and shows the zero placeholder.
        if (tempo < 0)
            voltaMelhor = "00:00.000";
        else
            voltaMelhor = FormatTime(tempo);
    }

    public static string FormatTime(float t)
    {       
        // Minutes are taken within the hour and seconds within the minute; 125.25 gives 2 and
        // 5.25, which print as "02:05.250". Times of an hour or more wrap, so 3725 gives
        // "02:05.000".
        int min = (int)(t % 3600 / 60);
        float sec = t % 60;
        return min.ToString("00", System.Globalization.CultureInfo.InvariantCulture) + ":" + sec.ToString("00.000", System.Globalization.CultureInfo.InvariantCulture);
    }

    public void Update()
    {
        // Refreshes the running lap time every frame from the recorder's total.
        voltaAtual = FormatTime(recorder.totalTime);

        if (Input.GetKeyDown("f") && (Input.GetKey("left shift") || Input.GetKey("right shift")) &&
            (Input.GetKey("left cmd") || Input.GetKey("right cmd") || Input.GetKey("left ctrl") || Input.GetKey("right ctrl")) &&
            (Input.GetKey("left alt") || Input.GetKey("right alt")))
            showFPS = !showFPS;

        // Uses scaled Time.time, so the flame stops animating while the game is paused at
        // timeScale 0.
        index = (int)(Time.time *framesPerSecond % animFrames.Length);
        
        timeleft -= Time.deltaTime;
        // Dividing timeScale by deltaTime gives this frame's rate in frames per second.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)  
            fpsText = (accum / frames).ToString("f2");

            // Restarts the one-second window after each reading.
            timeleft = fpsUpdateInterval;
            accum = 0f;
            frames = 0;
        }

        #region FADING
        // Each branch moves a waiting state into its running form before starting the fade
        // coroutine. The state change means the fade is started only once, even though Update runs
        // every frame.
        if (Globais.estado == Globais.FADING_PLAY)
        {
            Globais.estado = Globais.FADING_PLAY_OUT;
            // The opening fade takes 2 seconds, countdown images fade in or out in 0.4 s, and the
            // final interface fade-in takes 0.5 s.
            StartCoroutine(GUIFade(1, 0, 2));
        }
        else if (Globais.estado == Globais.ESTADO_3)
        {
            Globais.estado = Globais.IN_3;
            StartCoroutine(GUIFade(0, 1, 0.4f));
        }
        else if (Globais.estado == Globais.CHANGE_3)
        {
            Globais.estado = Globais.OUT_3;
            StartCoroutine(GUIFade(1, 0, 0.4f));
        }
        else if (Globais.estado == Globais.ESTADO_2)
        {
            Globais.estado = Globais.IN_2;
            StartCoroutine(GUIFade(0, 1, 0.4f));
        }
        else if (Globais.estado == Globais.CHANGE_2)
        {
            Globais.estado = Globais.OUT_2;
            StartCoroutine(GUIFade(1, 0, 0.4f));
        }
        else if (Globais.estado == Globais.ESTADO_1)
        {
            Globais.estado = Globais.IN_1;
            StartCoroutine(GUIFade(0, 1, 0.4f));
        }
        else if (Globais.estado == Globais.CHANGE_1)
        {
            Globais.estado = Globais.OUT_1;
            StartCoroutine(GUIFade(1, 0, 0.4f));
        }
        else if (Globais.estado == Globais.ESTADO_GO)
        {
            Globais.estado = Globais.IN_GO;
            StartCoroutine(GUIFade(0, 1, 0.4f));
        }
        else if (Globais.estado == Globais.CHANGE_GO)
        {
            Globais.estado = Globais.OUT_GO;
            StartCoroutine(GUIFade(1, 0, 0.4f));
        }
        else if (Globais.estado == Globais.INTERFACE)
        {
            Globais.estado = Globais.INTERFACE_IN;
            StartCoroutine(GUIFade(0, 1, 0.5f));
        }
        #endregion
    }

    public IEnumerator GUIFade(float start, float end, float length)
    {
        // Starts at start rather than at the current alpha, so each fade begins from a known
        // value.
        guiAlpha = start;

        while (guiAlpha != end)
        {
            // Moves (end - start) / length per second of scaled time, clamped between the two ends
            // so the last step lands exactly on end and the loop stops. From 0 to 1 over 0.4 s, a
            // 0.02 s frame adds 0.05.
            guiAlpha = Mathf.Clamp(guiAlpha + ((end - start) * (1 / length) * Time.deltaTime), start > end ? end : start, start > end ? start : end);
            yield return null;
        }
        // When a fade finishes, the state moves on to its next waiting state, which Update then
        // picks up, so Update and GUIFade take turns driving the countdown.
        guiAlpha = end;

        #region FADING
        if (Globais.estado == Globais.FADING_PLAY_OUT)
            Globais.estado = Globais.ESTADO_3;
        else if (Globais.estado == Globais.IN_3)
            Globais.estado = Globais.CHANGE_3;
        else if (Globais.estado == Globais.OUT_3)
            Globais.estado = Globais.ESTADO_2;
        else if (Globais.estado == Globais.IN_2)
            Globais.estado = Globais.CHANGE_2;
        else if (Globais.estado == Globais.OUT_2)
            Globais.estado = Globais.ESTADO_1;
        else if (Globais.estado == Globais.IN_1)
            Globais.estado = Globais.CHANGE_1;
        else if (Globais.estado == Globais.OUT_1)
            Globais.estado = Globais.ESTADO_GO;
        else if (Globais.estado == Globais.IN_GO)
            Globais.estado = Globais.CHANGE_GO;
        else if (Globais.estado == Globais.OUT_GO)
            Globais.estado = Globais.INTERFACE;
        else if (Globais.estado == Globais.INTERFACE_IN)
        {
            // At the end of the interface fade-in the Prisma body stops being kinematic, so
            // physics can move it, and the state becomes PLAY.
            GameObject.Find("Prisma").rigidbody.isKinematic = false;
            Globais.estado = Globais.PLAY;
        }
        #endregion
    }
}
