/*
 * Debug tool that pings the game server over and over. Each pass requests events inside a UI fade
 * and logs the call time with a running counter. It then waits for the reply before starting the
 * next pass. The loop never ends on its own.
 */
using System;
using UnityEngine;
using System.Collections;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITestServer : MonoBehaviour
    {
        public void G_TestServer()
        {
            StartCoroutine(C_PingServer());
        }

        public static IEnumerator C_PingServer()
        {
            bool isConnected = false;
			int counter = 0;


            while (true)
            {
				UI.instance.ExecuteInFade( ()=> { 

					// Returned at once and marked done only when the GetEvents callback fires.
					var result = new ServerResponse{done=false};


					DateTime time = DateTime.Now;


	                GameServer.GetEvents((list) =>
	                {
						result.done = true;
	                    isConnected = true;

                        var duration = (DateTime.Now - time).TotalSeconds;

						// For example, a 31.2-second reply is logged as an error and a 2-second
						// one as a normal log; both advance the counter.
						if (duration > 30)
						{
							Debug.LogError((counter++) + " call duration == " + duration);
						}
						else
						{
						    Debug.Log((counter++) + " call duration == " + duration);
						}
	                });


					return result;
				} );

                // wait until connected
                while (!isConnected)
                {
                    yield return null;
                }

                // Reset so the next pass waits for its own reply, not the previous one.
                isConnected = false;

            }
        }
				
        public void G_TestServerGetProfile()
        {
			GameServer.TestServerGetProfile();
        }

        public void G_TestServerGetKnockouts()
        {
			GameServer.TestServerGetKnockouts();
        }
    }

}
