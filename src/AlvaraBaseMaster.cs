/*
 * Holds the shared machinery for a locally run game master whose rules live in subclasses. Output
 * goes out as JSON strings through callback_SendMsg, which the game control wires to its own
 * ReceiveMessage. StartTimer counts leftTime down once a second and calls AutoAction when it runs
 * out. Delay runs an action later on the captured main-thread context. DestroyMater sets
 * needDestroy and disposes the timer, so neither keeps acting once the game is left.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Threading;

public abstract class AlvaraBaseMaster
{
    public const int Mode_Single = 1;

    public const int Mode_Online = 2;

    public int mode = 2;

    public int actionTime;

    public Action<string> callback_SendMsg;

    public bool needDestroy;

    public int stepCount;

    public DateTime startTime;

    public int startSeat;

    public int nowSeat;

    public int leftTime;

    public Timer timer;

    public SynchronizationContext mainThreadSynContext;

    public bool isTimeOut;

    public bool isGameOver;

    public abstract void RefreshPlayers(List<AlvaraBasePlayerBean> players);

    public abstract void StartMaster(List<AlvaraBasePlayerBean> players);

    public abstract void ReceiveMessage(string msg);

    public abstract void AutoAction();

    public int RandomInt(int startNUm, int endOutNum, int seedChanger)
    {
        // The seed is the last digit of the current millisecond plus seedChanger: 437 ms with
        // seedChanger 5 gives 12. The upper bound is exclusive.
        Random random = new Random(DateTime.Now.Millisecond % 10 + seedChanger);
        return random.Next(startNUm, endOutNum);
    }

    public void StartTimer()
    {
        if (timer == null)
        {
            // Ticks at once and then every second on a thread-pool thread. The work is posted to
            // mainThreadSynContext only if Delay has already captured it; otherwise it runs on the
            // timer thread.
            timer = new Timer(delegate (object state)
            {
                if (mainThreadSynContext != null)
                {
                    mainThreadSynContext.Post(delegate (object value)
                    {
                        leftTime--;
                        // AutoAction fires on the tick that reaches -2. From leftTime 3, the ticks
                        // at 0, 1, 2, 3 and 4 s give 2, 1, 0, -1 and -2, so it fires about 4 s
                        // after start.
                        if (leftTime == -2)
                        {
                            leftTime = 0;
                            timer.Change(Timeout.Infinite, 0);
                            isTimeOut = true;
                            AutoAction();
                        }
                    }, null);
                }
                else
                {
                    leftTime--;
                    if (leftTime == -2)
                    {
                        leftTime = 0;
                        timer.Change(Timeout.Infinite, 0);
                        isTimeOut = true;
                        AutoAction();
                    }
                }
            }, null, 0, 1000);
        }
        else
        {
            // A stopped timer is reused and restarts at once without resetting leftTime.
            timer.Change(0, 1000);
        }
    }

    public void StopTimer()
    {
        if (timer != null)
        {
            timer.Change(Timeout.Infinite, 0);
        }
    }

    public void Delay(int delay, Action action)
    {
        if (mainThreadSynContext == null)
        {
            // The context is captured only on the first call, so that call must come from the main
            // thread for later callbacks to land there.
            mainThreadSynContext = SynchronizationContext.Current;
        }
        new Thread(() =>
        {
            Thread.Sleep(delay * 1000);
            if (mainThreadSynContext != null)
            {
                mainThreadSynContext.Post(delegate
                {
                    // needDestroy is read when the action is due, so DestroyMater cancels actions
                    // still sleeping.
                    if (!needDestroy && action != null)
                    {
                        action();
                    }
                }, null);
            }
            else if (!needDestroy && action != null)
            {
                action();
            }
        }).Start();
    }

    public void SendMessage(string msg)
    {
        if (callback_SendMsg != null)
        {
            callback_SendMsg(msg);
        }
    }

    public void KickPlayer(int playerId)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("code", 130);
        dictionary.Add("body", playerId.ToString());
        // fromserver set to true lets the game control's ReceiveMessage accept this, and codes
        // other than 100 go into its message queue.
        dictionary.Add("fromserver", true);
        SendMessage(JsonMapper.ToJson(dictionary));
    }

    public void ActionError(int playerId)
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("code", 500);
        dictionary.Add("body", playerId.ToString());
        dictionary.Add("fromserver", true);
        SendMessage(JsonMapper.ToJson(dictionary));
    }

    public void DestroyMater()
    {
        needDestroy = true;
        if (timer != null)
        {
            timer.Change(Timeout.Infinite, 0);
            timer.Dispose();
            timer = null;
        }
    }
}
