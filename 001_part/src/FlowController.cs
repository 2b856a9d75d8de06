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
	public FlowController(int hiscore) : base(0, hiscore, 0, false, false)
	{
	}

	protected override void AdvanceState()
	{
		switch(CurrentStep())
		{
			case RoundStep.Intro:
			{
				bool startBookIt = false;
				if(ActiveChild == null)
					startBookIt = true;
				else if(ActiveChild.GetState() == GameState.Finished)
				{
					if(ActiveChild.GetType() == typeof(MessagePanel))
						SetStep(RoundStep.PickQuestion);
					else
						startBookIt = true;
				}
				
				if(!startBookIt)
					break;
				
				string headerText = RoundIndex < TotalRounds - 1 ? StringLookup.RawStringInject(-245424193) + (RoundIndex + 1) : StringLookup.RawStringInject(-245424242);
				ActiveChild = new MessagePanel(headerText);
				GetHost().AddComponent(ActiveChild);
				
				break;
			}
			case RoundStep.PickQuestion:
			{
				if(ActiveChild.GetState() != GameState.Finished)
					break;
				int groupid = -1;
				if(MainGame.ScoreUploadingDisabled())
					throw new Exception(StringLookup.RawStringInject(-245424213));
				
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
				
				GetHost().AddComponent(ActiveChild = new QuestionScreen(groupid, -1));
				SetStep(RoundStep.ShowQuestion);
				
				try
				{
					MainGame.Instance.GetPresenceTracker().QueueJoinMessages(RoundIndex % 2 == 1, QuestionScreen.GetVisibleQuestions()[groupid][0].StartsWith(StringLookup.RawStringInject(-245422341)));
				}
				catch
				{
				}

				break;
			}
			case RoundStep.ShowQuestion:
				if(ActiveChild.GetState() != GameState.Finished)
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
				if(ActiveChild.GetState() != GameState.Finished || ActiveChild.GetProgress() <= 0.6f)
					break;
				if(ActiveChild.GetType() == typeof(QuestionScreen))
				{
					GetHost().AddComponent(ActiveChild = new ErrorState(StringLookup.RawStringInject(-245424269), StringLookup.RawStringInject(-245424283) + TotalRounds + StringLookup.RawStringInject(-245424329), StringLookup.RawStringInject(-245422389)));
					break;
				}
				Exit();
				break;
		}
	}
}
