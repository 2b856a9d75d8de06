/*
 * Runs a fixed number of quiz rounds: a header panel, then a randomly drawn question group, and
 * after the last round a summary panel before the screen exits. Each step waits for the current
 * child screen to start transitioning off before it replaces the child. Groups are drawn without
 * repeats until the pool runs out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class FlowController : RoundScreen
{
	public FlowController(int rounds) : base(0, rounds, 0, false, false)
	{
	}

	protected override void AdvanceState()
	{
		switch(CurrentStep())
		{
			case RoundStep.Intro:
			{
				bool startBookIt = false;
				// A header appears on the first call, when nothing is active yet, or when the
				// previous round's question screen is leaving. A header that is itself leaving
				// moves the flow on to question picking instead.
				if(ActiveChild == null)
					startBookIt = true;
				else if(ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					if(ActiveChild.GetType() == typeof(MessagePanel))
						SetStep(RoundStep.PickQuestion);
					else
						startBookIt = true;
				}
				
				if(!startBookIt)
					break;
				
				// Every round but the last is numbered from one. With five rounds, index 0 shows
				// 1, and index 4 uses the final-round text.
				string headerText = RoundIndex < TotalRounds - 1 ? StringLookup.Get(-245424193) + (RoundIndex + 1) : StringLookup.Get(-245424242);
				ActiveChild = new MessagePanel(headerText);
				GetDrawableMenu().AddComponent(ActiveChild);
				
				break;
			}
			case RoundStep.PickQuestion:
			{
				if(ActiveChild.ScreenState() != GameState.TransitionOff)
					break;
				int groupid = -1;
				if(MainGame.IsTrial())
					throw new Exception(StringLookup.Get(-245424213));
				
				// With more than 20 groups left, ids are drawn from the whole id range until one
				// still in the pool turns up. Smaller pools are indexed directly.
				if(RoundData.Count > 20)
				{
					while(!RoundData.ContainsKey(groupid))
						groupid = MainGame.Instance.Random.Next(QuestionScreen.GetMaxQuestionId() + 1);
				}
				else
					groupid = RoundData.Keys.ElementAt(MainGame.Instance.Random.Next(RoundData.Count));
				
				RoundData.Remove(groupid);
				if(RoundData.Count < 1)
					RoundData = new Dictionary<int, string[]>(QuestionScreen.GetVisibleQuestions());
				
				GetDrawableMenu().AddComponent(ActiveChild = new QuestionScreen(groupid, -1));
				SetStep(RoundStep.ShowQuestion);
				
				try
				{
					MainGame.Instance.GetTracker().QueueJoinMessages(RoundIndex % 2 == 1, QuestionScreen.GetVisibleQuestions()[groupid][0].StartsWith(StringLookup.Get(-245422341)));
				}
				catch
				{
				}

				break;
			}
			case RoundStep.ShowQuestion:
				if(ActiveChild.ScreenState() != GameState.TransitionOff)
					break;
				if(RoundIndex >= TotalRounds - 1)
				{
					SetStep(RoundStep.Finished);
					break;
				}
				SetStep(RoundStep.Intro);
				SetCurrentIndex(0);
				RoundIndex++;
				break;
			case RoundStep.Finished:
				// The summary waits until the leaving child is past 0.6 of its transition.
				if(ActiveChild.ScreenState() != GameState.TransitionOff || ActiveChild.GetTransitionPosition() <= 0.6f)
					break;
				if(ActiveChild.GetType() == typeof(QuestionScreen))
				{
					GetDrawableMenu().AddComponent(ActiveChild = new ErrorState(StringLookup.Get(-245424269), StringLookup.Get(-245424283) + TotalRounds + StringLookup.Get(-245424329), StringLookup.Get(-245422389)));
					break;
				}
				ExitScreen();
				break;
		}
	}
}
