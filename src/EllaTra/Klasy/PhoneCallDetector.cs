using Android.Telephony;
using Plugin.Connectivity;
using System;

namespace EllaTra.Klasy;

/// <summary>
/// Turns call-state changes into queue entries prefixed Incoming, Answered or Outgoing; duplicates
/// already queued are skipped.
/// </summary>
public class PhoneCallDetector : PhoneStateListener
{
    DateTime GodzinaWywolania;
    string OstatniNumer = string.Empty;
    public override void OnCallStateChanged(CallState State, string IncomingNumber)
    {
        base.OnCallStateChanged(State, IncomingNumber);
        try
        {
            // Idle with an empty number carries nothing to queue.
            if (State == CallState.Idle && IncomingNumber == string.Empty)
            {
                return;
            }
            // Without a network connection the event is dropped, numbers included.
            if (CrossConnectivity.Current.IsConnected)
            {
                // A ringing number older than 60 s is forgotten, so a later off-hook counts as
                // outgoing.
                if (DateTime.Now.Subtract(GodzinaWywolania).TotalSeconds > 60 && !string.IsNullOrEmpty(OstatniNumer))
                {
                    OstatniNumer = string.Empty;
                }
                switch (State)
                {
                    case CallState.Ringing:
                        OstatniNumer = IncomingNumber;
                        GodzinaWywolania = DateTime.Now;
                        lock (Biezace.ListaNumerow)
                        {
                            if (!Biezace.ListaNumerow.Contains("Incoming: " + IncomingNumber))
                            {
                                Biezace.ListaNumerow.Add("Incoming: " + IncomingNumber);
                            }
                        }
                        break;
                    // Off-hook with the number that just rang means the call was answered; any
                    // other number counts as outgoing.
                    case CallState.Offhook:
                        lock (Biezace.ListaNumerow)
                        {
                            if (OstatniNumer != IncomingNumber)
                            {
                                if (!Biezace.ListaNumerow.Contains("Outgoing: " + IncomingNumber))
                                {
                                    Biezace.ListaNumerow.Add("Outgoing: " + IncomingNumber);
                                }
                            }
                            else
                            {
                                if (!Biezace.ListaNumerow.Contains("Answered: " + IncomingNumber))
                                {
                                    Biezace.ListaNumerow.Add("Answered: " + IncomingNumber);
                                }
                            }
                            if (!string.IsNullOrEmpty(OstatniNumer))
                            {
                                OstatniNumer = string.Empty;
                            }
                        }
                        break;
                    case CallState.Idle:
                        if (!string.IsNullOrEmpty(OstatniNumer))
                        {
                            OstatniNumer = string.Empty;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
