/*
 * Fades a panel's alpha with a one-shot tween; when the tween finishes, the tween component is
 * destroyed and the optional callback runs.
 */
using UnityEngine;
using System;

namespace steal.menu
{
	public static class Util
	{
		public static void FadePanel(UIPanel panel, Action callback, float alpha, float fade_time = 0.5f)
		{
			TweenAlpha t = TweenAlpha.Begin(panel.gameObject, fade_time, alpha);
			t.style = UITweener.Style.Once;
			t.onFinished.Add( new EventDelegate( ()=>{
				GameObject.Destroy(t);
				
				if(callback != null)
					callback();
			}));
		}
	}
}
