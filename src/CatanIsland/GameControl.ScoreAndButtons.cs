/*
 * Runs the presentation and input side of a Catan-style match: card, score, resource-drop and flag
 * animations built as DOTween sequences on the layer_adder UI layer, the discard-then-robber flow
 * after a 7 in single-player games, the per-seat info labels, the action buttons and the game-over
 * screen. Most animated steps take a callback and call it only from the sequence's onComplete, so
 * callers chain the next game step onto the end of the animation. RefreshPlayerInfo is the shared
 * redraw called after any change to a player's resources or score. It reads actionState, so
 * ShowGameOver sets the GameOver state before the score cards are revealed, and the full scores
 * then show for every seat.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CatanIsland
{
	public partial class GameControl : AlvaraGameControl
	{
		/// <summary>
		/// 使用卡片
		/// </summary>
		/// <param name="playerSeat"></param>
		/// <param name="cardIndex"></param>
		private void UseCard(int playerSeat, int cardIndex, Action callBack = null)
		{
			// The card is removed from the hand before the animation starts. Its type is 1-based
			// and selects CardImgs[cardType - 1]. The spawned object is kept in the shared
			// usingCard field so ShowGameOver can destroy it if the game ends mid-effect.
			CatanPlayerControl playerControl = playerControls[playerSeat];

			int cardType = playerControl.cards[cardIndex].cardType;
			playerControl.cards.RemoveAt(cardIndex);

			usingCard = Instantiate(Prefab_UseCard);
			usingCard.GetComponent<Image>().sprite = CardImgs[cardType - 1];
			usingCard.transform.SetParent(layer_adder.transform, false);
			usingCard.transform.position = playerControl.flag.position;
			usingCard.transform.localScale = Vector3.zero;
			// The card grows from zero at the player's flag to 1.5x at the screen point of the
			// world origin, holds for 0.5 s, then shrinks to 0.8x beside the player's dice. The
			// card's effect is applied only after this, through ClickUseCard.
			DOTween.Sequence()
				.Append(usingCard.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f))
				.Join(usingCard.transform.DOScale(1.5f, 0.5f))
				.AppendInterval(0.5f)
				.Append(usingCard.transform.DOMove(playerControls[playerSeat].dices.position + new Vector3(20, 0, 0), 0.5f))
				.Join(usingCard.transform.DOScale(0.8f, 0.5f))
			.onComplete = () =>
			{
				ClickUseCard(usingCard, playerSeat, cardType, callBack);
			};
		}

		private void PlayerOwnRiderFlag(int playerSeat, Action callback)
		{
			if (playerSeat == meSeat)
			{
				ShowToast("你获得了最多侠客卡标记");
			}
			else
			{
				ShowToast((playerSeat + 1) + "号玩家获得了最多侠客卡标记");
			}
			// The flag is enlarged to 10x while moving to the screen point of the world origin,
			// then scaled back to 1x onto the seat's rider-flag marker. The callback runs only
			// after both steps, and only if it is non-null.
			RiderFlag.SetActive(true);
			DOTween.Sequence()
				.Append(RiderFlag.transform.DOScale(10, 0.5f))
				.Join(RiderFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f))
				.Append(RiderFlag.transform.DOScale(1, 0.5f))
				.Join(RiderFlag.transform.DOMove(playerControls[playerSeat].riderFlag.transform.position, 0.5f))
				.onComplete = () => { if (callback != null) callback(); };
		}

		private void PlayerOwnLongestRoadFlag(int playerSeat, List<RoadControl> roads, Action callback)
		{
			if (playerSeat == meSeat)
			{
				ShowToast("你获得了最长道路标记");
			}
			else
			{
				ShowToast((playerSeat + 1) + "号玩家获得了最长道路标记");
			}

			// Blinks the scoring roads twice (off, on, off, on at 0.2 s steps, about 0.8 s in all)
			// so they end visible. The flag flight starts only in onComplete, after the blinking.
			DOTween.Sequence()
				.AppendInterval(0.2f)
				.AppendCallback(() => { foreach (RoadControl roadControl in roads) roadControl.gameObject.SetActive(false); })
				.AppendInterval(0.2f)
				.AppendCallback(() => { foreach (RoadControl roadControl in roads) roadControl.gameObject.SetActive(true); })
				.AppendInterval(0.2f)
				.AppendCallback(() => { foreach (RoadControl roadControl in roads) roadControl.gameObject.SetActive(false); })
				.AppendInterval(0.2f)
				.AppendCallback(() => { foreach (RoadControl roadControl in roads) roadControl.gameObject.SetActive(true); })
				.onComplete = () =>
				{
					RoadFlag.SetActive(true);
					DOTween.Sequence()
						.Append(RoadFlag.transform.DOScale(10, 0.5f))
						.Join(RoadFlag.transform.DOMove(MainCamera.WorldToScreenPoint(Vector3.zero), 0.5f))
						.Append(RoadFlag.transform.DOScale(1, 0.5f))
						.Join(RoadFlag.transform.DOMove(playerControls[playerSeat].roadFlag.transform.position, 0.5f))
					.onComplete = () => { if (callback != null) callback(); };
				};
		}

		/// <summary>
		/// 单机游戏环节
		/// 
		/// 投掷骰子后《7》，玩家手上卡片数量超过7张，需要弃牌
		/// </summary>
		private void SingleGamePlayersDropResources()
		{
			// Each 7 starts with an empty list.
			dropPlayerSeats = new List<int>();

			for (int i = 0; i < playerControls.Count; i++)
			{
				// Only hands strictly above 7 must discard: a seat holding exactly 7 keeps them.
				if (playerControls[i].ResourceCount > 7)
				{
					dropPlayerSeats.Add(i);
				}
			}

			if (dropPlayerSeats.Count == 0)
			{
				SingleGamePlaceRobber();
			}
			else
			{
				for (int i = 0; i < dropPlayerSeats.Count; i++)
				{
					CatanPlayerControl dropPlayerControl = playerControls[dropPlayerSeats[i]];
					if (dropPlayerSeats[i] == meSeat)
					{
						Btn_UseCards.interactable = false;
						chooseResourceControl.gameObject.SetActive(true);
						chooseResourceControl.chooseType = 1;
						// Integer division rounds down: a player holding 9 must choose 4, and one
						// holding 8 must choose 4.
						chooseResourceControl.chooseMax = dropPlayerControl.ResourceCount / 2;
						chooseResourceControl.PrepareView();

						ShowToastInfo("请弃资源!");
					}
					else
					{
						// Computer seats discard at once with the cards the AI picks. Their
						// animations run in parallel with the local player's choice panel.
						ThePlayerDropResources(dropPlayerSeats[i], CatanAIControl.Instance().ComputeDropCards(this, dropPlayerSeats[i]));
					}
				}
				// The computer seats have discarded; the robber follows at once unless the local
				// player still chooses, and then SureChooseResources goes on to it.
				if (!dropPlayerSeats.Contains(meSeat))
				{
					SingleGamePlaceRobber();
				}
			}
		}

		/// <summary>
		/// 单机游戏：7点（弃牌之后）放置强盗并抢劫
		/// </summary>
		private void SingleGamePlaceRobber()
		{
			if (turnSeat == meSeat)
			{
				// The local player places the robber by clicking a highlighted piece. The steal
				// that follows is handled by that click flow, not here.
				HighlightCanRobePices(true);
				ShowToastInfo("请点击放置强盗");
			}
			else
			{
				//AI自动放置强盗，自动选择玩家
				int robePosition = CatanAIControl.Instance().ComputePlaceTheRobe(this, turnSeat);
				PutRobber(robePosition, true, () =>
				{
					// A result of -1 means the AI found no seat to rob at that spot, so the turn
					// moves on without a steal.
					int robedSeat = CatanAIControl.Instance().ComputeRobePlayer(this, robePosition, turnSeat);
					if (robedSeat == -1)
					{
						dice1.gameObject.SetActive(false);
						dice2.gameObject.SetActive(false);

						AIAction();
						return;
					}
					CatanPlayerControl robedPlayer = playerControls[robedSeat];
					// The stolen resource type is picked before the transfer. The robbed seat
					// learns of it by toast only when it is the local player.
					int resourceType = ComputeRobeResource(robedPlayer);
					if (robedSeat == meSeat)
					{
						ShowToast("你被抢劫了!");
					}
					// In both the steal and the no-steal case, the dice are hidden and AIAction
					// continues the computer's turn, but only after the transfer animation
					// finishes.
					GetResourceFromPlayer(turnSeat, robedSeat, resourceType, 0, () =>
					{
						dice1.gameObject.SetActive(false);
						dice2.gameObject.SetActive(false);

						AIAction();
					});
				});
			}
		}

		/// <summary>
		/// 玩家弃牌
		/// </summary>
		/// <param name="playerSeat"></param>
		/// <param name="resourceTypes"></param>
		private void ThePlayerDropResources(int playerSeat, List<int> resourceTypes)
		{
			// An empty list plays no sound, creates no animation and sends no message.
			if (resourceTypes.Count > 0)
			{
				audioPlayer.playSound(sound_sendResources);
			}
			for (int i = 0; i < resourceTypes.Count; i++)
			{
				int resourceType = resourceTypes[i];
				// Each card's flight is delayed by 0.1 s times its index. Three cards start at 0,
				// 0.1 and 0.2 s, so they leave the hand one after another.
				Sequence sequence = PlayerDropAResource(playerSeat, resourceType, 0.1f * i);
				if (i == resourceTypes.Count - 1)
				{
					// The message is added to the last card's onComplete with +=, so it runs after
					// that card's Destroy callback. Code 204 carries an action bean of type 4
					// built from the local user's id.
					sequence.onComplete += () =>
					{
						PlayerActionBean bean = new PlayerActionBean();
						bean.playerId = NetManager.Instance().userData.userid;
						bean.actionType = 4;
						string json = JsonMapper.ToJson(bean);

						Dictionary<string, object> dict = new Dictionary<string, object>();
						dict.Add("code", 204);
						dict.Add("body", json);

						NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dict));
					};
				}
			}
		}

		/// <summary>
		/// 弃一张牌到强盗
		/// </summary>
		/// <param name="resourceType"></param>
		private Sequence PlayerDropAResource(int playerSeat, int resourceType, float delayTime)
		{
			CatanPlayerControl playerControl = playerControls[playerSeat];

			// Resource types are 1 wood, 2 brick, 3 sheep, 4 rice, 5 stone. Any other value
			// changes no count, but it still indexes Prefabs_UIResource by type - 1. The count
			// drops and the labels refresh before the card flies off.
			switch (resourceType)
			{
				case 1: playerControls[playerSeat].wood--; break;
				case 2: playerControls[playerSeat].brick--; break;
				case 3: playerControls[playerSeat].sheep--; break;
				case 4: playerControls[playerSeat].rice--; break;
				case 5: playerControls[playerSeat].stone--; break;
			}
			RefreshPlayerInfo(playerSeat);

			GameObject useResource = Instantiate(Prefabs_UIResource[resourceType - 1]);
			useResource.transform.SetParent(layer_adder.transform, false);
			useResource.transform.position = playerControl.flag.position;

			Sequence sequence = DOTween.Sequence();
			// The card flies from the player's flag to the robber's screen position, shrinking to
			// half size over 1 s, and is destroyed when it arrives. The sequence is returned so
			// the caller can add more completion work.
			sequence
				.AppendInterval(delayTime)
				.Append(useResource.transform.DOMove(MainCamera.WorldToScreenPoint(Robber.transform.position), 1f))
				.Join(useResource.transform.DOScale(0.5f, 1f))
				.onComplete = () => { Destroy(useResource); };
			return sequence;
		}


		/// <summary>
		/// 高亮显示可以执行的游戏操作
		/// </summary>
		private void HighLightEnableActions()
		{
			CatanPlayerControl playerControl = playerControls[meSeat];

			// Each buy button is enabled only when the matching Judge check passes for the local
			// seat.
			Btn_road.interactable = JudgeCanBuyRoad(meSeat);
			Btn_build.interactable = JudgeCanBuyBuild(meSeat);
			Btn_levelUpBuild.interactable = JudgeCanBuyLevelUpBuild(meSeat);
			Btn_BuyCard.interactable = JudgeCanBuyCard(meSeat);
		}

		private void ChooseAction(int actionType)
		{
			// All three placement highlights are cleared first, so only the mode just chosen stays
			// lit.
			HighlightCanBuildsLocations(false);
			HighlightCanRoadLocations(false);
			HighlightCanLevelUpBuilds(false);
			// Action types are 1 build, 2 road, 3 level-up and 4 buy card. Buying a card does not
			// act at once: it holds a BUY_CARD bean in actionBeanHold and opens the confirm view,
			// and Btn_Cancel_Click drops that bean.
			switch (actionType)
			{
				case 1: ShowToastInfo("请点击放置建筑!"); HighlightCanBuildsLocations(true); break;
				case 2: ShowToastInfo("请点击修建道路"); HighlightCanRoadLocations(true); break;
				case 3: ShowToastInfo("请点击升级建筑!"); HighlightCanLevelUpBuilds(true); break;
				case 4:
					actionBeanHold = new PlayerActionBean();
					actionBeanHold.playerId = NetManager.Instance().userData.userid;
					actionBeanHold.actionType = ActionTypeNo.BUY_CARD;

					view_Sure.SetActive(true);
					break;
				default:
					break;
			}
		}

		private void CancelAllHighlight()
		{
			Btn_build.interactable = false;
			Btn_road.interactable = false;
			Btn_levelUpBuild.interactable = false;
			Btn_BuyCard.interactable = false;


			HighlightCanBuildsLocations(false);
			HighlightCanRoadLocations(false);
			HighlightCanLevelUpBuilds(false);
			HighlightCanRobePices(false);
			HighlightCanRobeBuilds(false);
		}

		private void RefreshPlayerInfo(int playerSeat)
		{
			CatanPlayerControl playerControl = playerControls[playerSeat];
			// The five resource labels exist only for the local player. Other seats show just
			// their totals.
			if (playerSeat == meSeat)
			{
				woodLabel.text = playerControl.wood + "";
				brickLabel.text = playerControl.brick + "";
				sheepLabel.text = playerControl.sheep + "";
				riceLabel.text = playerControl.rice + "";
				stoneLabel.text = playerControl.stone + "";
			}
			// The local seat always sees allScore. Other seats show score until actionState is
			// GameOver, and from then on allScore.
			playerControl.scoreLabel.text = "得分 " + (playerSeat == meSeat ? playerControl.allScore : actionState == PlayerActionState.GameOver ? playerControl.allScore : playerControl.score);
			playerControl.resourceLabel.text = "资源 " + (playerControl.wood + playerControl.brick + playerControl.sheep + playerControl.rice + playerControl.stone);
			playerControl.roadCountLabel.text = "道路 " + playerControl.roadLength;
			playerControl.riderCountLabel.text = "侠客 " + playerControl.riderNum;
		}

		private void PlayerAddScore(int playerSeat, int score, Action callback = null)
		{
			audioPlayer.playSound(sound_addScore);
			CatanPlayerControl playerControl = playerControls[playerSeat];
			playerControl.score += score;
			RefreshPlayerInfo(playerSeat);
			GameObject playerAddScore = Instantiate(Prefabs_Score);
			// A positive value gets a plus sign. Negative values already carry a minus, and zero
			// shows as "0".
			playerAddScore.GetComponent<Text>().text = (score > 0 ? "+" : "") + score;
			playerAddScore.transform.SetParent(layer_adder.transform, false);
			playerAddScore.transform.position = playerControl.scoreLabel.transform.position;
			// The label rises 20 units while doubling in size and fading out over 2 s. The
			// callback runs after it is destroyed.
			Vector3 target = new Vector3(playerAddScore.transform.position.x, playerAddScore.transform.position.y + 20, 0);

			DOTween.Sequence()
				.Append(playerAddScore.transform.DOMove(target, 2))
				.Join(playerAddScore.transform.DOScale(2, 2))
				.Join(playerAddScore.GetComponent<Text>().DOFade(0, 2))
				.onComplete = () =>
				{
					Destroy(playerAddScore);
					if (callback != null)
					{
						callback();
					}
				};
		}

		private void FlashAtPositioin(Vector3 atPosition)
		{
			// Keeps the flash object's own z and takes only x and y from the given position.
			Vector3 point = new Vector3(atPosition.x, atPosition.y, flashing.transform.position.z);
			flashing.SetActive(true);
			flashing.transform.position = point;
			// Invoke looks the method up by its name string, so renaming HideFrash would silently
			// stop the flash from hiding after 1 s.
			Invoke("HideFrash", 1);
		}

		private void HideFrash()
		{
			flashing.SetActive(false);
		}

		private void HideRobeToast()
		{
			RobToast.SetActive(false);
		}

		/// <summary>
		/// 游戏结束时，显示玩家有的得分卡
		/// </summary>
		private void ShowPlayersScoreCards(Action callback)
		{
			List<int> playerSeats = new List<int>();
			for (int i = 0; i < playerControls.Count; i++)
			{
				foreach (CardBean c in playerControls[i].cards)
				{
					// Card types above 4 are treated as score cards here. The inner break adds
					// each seat at most once, however many such cards it holds.
					if (c.cardType > 4)
					{
						playerSeats.Add(i);
						break;
					}
				}
			}
			// With no score cards anywhere, the callback runs at once and no animation plays.
			if (playerSeats.Count == 0)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				for (int i = 0; i < playerSeats.Count; i++)
				{
					CatanPlayerControl playerControl = playerControls[playerSeats[i]];

					List<CardBean> cards = new List<CardBean>();
					foreach (CardBean c in playerControl.cards)
					{
						if (c.cardType > 4)
						{
							cards.Add(c);
						}
					}

					for (int j = 0; j < cards.Count; j++)
					{
						CardBean cardBean = cards[j];
						// The callback is attached only to the last card of the last listed seat,
						// whose delay is (cards - 1) * 0.2 s. Every other card passes null.
						if (i == playerSeats.Count - 1 && j == cards.Count - 1)
						{
							ShowPlayerScoreCard(playerSeats[i], cardBean.cardType, j, j * 0.2f, () =>
							{
								if (callback != null)
								{
									callback();
								}
							});
						}
						else
						{
							ShowPlayerScoreCard(playerSeats[i], cardBean.cardType, j, j * 0.2f, null);
						}

					}
				}
			}
		}

		private void ShowPlayerScoreCard(int playerSeat, int cardType, int index, float delayTime, Action callback)
		{
			CatanPlayerControl playerControl = playerControls[playerSeat];

			GameObject usingCard = Instantiate(Prefab_UseCard);
			usingCard.GetComponent<Image>().sprite = CardImgs[cardType - 1];
			usingCard.transform.SetParent(layer_adder.transform, false);
			usingCard.transform.position = playerControl.flag.position;
			usingCard.transform.localScale = Vector3.zero;
			DOTween.Sequence()
				.AppendInterval(delayTime)
				.Append(usingCard.transform.DOMove(new Vector3(playerControl.dices.position.x + 20 + index * 20, playerControl.dices.position.y, playerControl.dices.position.z), 0.5f))
				.Join(usingCard.transform.DOScale(0.8f, 0.5f))
			.onComplete = () =>
			{
				// The labels are redrawn as each card lands. During game over this shows the
				// seat's allScore.
				RefreshPlayerInfo(playerSeat);
				if (callback != null)
				{
					callback();
				}
			};
		}

		private void ShowGameOver(GameOverBean gameOverBean)
		{
			ToForbidActionState();
			// GameOver must be set before ShowPlayersScoreCards, because RefreshPlayerInfo checks
			// it when choosing which score to show.
			actionState = PlayerActionState.GameOver;
			if (usingCard != null)
			{
				Destroy(usingCard);
			}
			toastView.SetActive(false);
			timeNow = 0;

			CatanPlayerControl playerControl = playerControls[turnSeat];
			playerControl.turnBg.SetActive(false);
			playerControl.turnImage.gameObject.SetActive(false);
			playerControl.timeView.SetActive(false);
			// Clears the turn timer's child objects of the seat whose turn it was.
			int childs = playerControl.timeView.transform.childCount;
			for (int i = 0; i < childs; i++)
			{
				Destroy(playerControl.timeView.transform.GetChild(i).gameObject);
			}

			ShowPlayersScoreCards(()=> 
			{
				View_GameOver.SetActive(true);
				// A null bean selects the local game path: duration from dateStart and ranking
				// from local allScore values. Otherwise every figure comes from the bean.
				if (gameOverBean == null)
				{
					string time = null;
					TimeSpan ts = DateTime.Now - dateStart;
					if (ts.Hours > 0) time += ts.Hours + "小时";
					if (ts.Minutes > 0) time += ts.Minutes + "分";
					if (ts.Seconds > 0) time += ts.Seconds + "秒";
					text_useTime.text = "本局游戏历时" + time + stepCount + "轮次";

					List<CatanPlayerControl> playerList = new List<CatanPlayerControl>();
					foreach (CatanPlayerControl p in playerControls)
					{
						playerList.Add(p);
					}
					// Bubble sort into descending allScore. Because it swaps only on strictly
					// lower scores, tied players keep their seat order.
					for (int i = 0; i < playerList.Count; i++)
					{
						for (int j = 0; j < playerList.Count - 1 - i; j++)
						{
							if (playerList[j].allScore < playerList[j + 1].allScore)
							{
								CatanPlayerControl temp = playerList[j + 1];
								playerList[j + 1] = playerList[j];
								playerList[j] = temp;
							}
						}
					}
					// There are five result slots. Slots beyond the player count hide their
					// nickname and score box, and every slot's old skin images are destroyed
					// first.
					for (int i = 0; i < 5; i++)
					{
						Transform skin = skins[i];
						int childs2 = skin.childCount;
						for (int j = 0; j < childs2; j++)
						{
							Destroy(skin.GetChild(j).gameObject);
						}
						Text nickname = nicknames[i];
						GameObject scoreBox = scoreBoxs[i];
						Text score = scores[i];
						if (i < playerList.Count)
						{
							CatanPlayerControl p = playerList[i];
							foreach (string skinUrl in p.skinUrlList)
							{
								GameObject go = Instantiate(Prefab_Skin);
								Image img = go.GetComponent<Image>();
								go.transform.SetParent(skin, false);
								img.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, img);
							}
							nickname.text = p.nicknameLabel.text;
							scoreBox.SetActive(true);
							score.text = p.allScore + "分";
						}
						else
						{
							nickname.gameObject.SetActive(false);
							scoreBox.SetActive(false);
						}
					}

					// After sorting, playerList[0] is the top scorer. The win sound plays only if
					// that is the local player.
					if (playerList[0] == playerControls[meSeat])
					{
						audioPlayer.playSound(sound_win);
					}
					else
					{
						audioPlayer.playSound(sound_lose);
					}
				}
				else
				{
					if (gameOverBean.surrenderPlayerId!=0)
					{
						// With meSeat at -1 the surrendering seat is found by id. If no seat
						// matches, id stays 0 and the toast names player 1.
						if (meSeat==-1)
						{
							int id = 0;
							for (int i = 0; i < playerControls.Count; i++)
							{
								if (playerControls[i].playerId== gameOverBean.surrenderPlayerId)
								{
									id = i;
									break;
								}
							}
							ShowToast((id+1) + "号玩家认输了");
						}
						else if (gameOverBean.surrenderPlayerId == NetManager.Instance().userData.userid)
						{
							ShowToast("你认输了");
						}
						else
						{
							ShowToast("对方认输了");
						}
					}

					string time = null;
					// Splits the seconds into hours, minutes and seconds, and leaves out zero
					// units. For example, 3725 becomes 1小时2分5秒, and 60 becomes 1分.
					int sec = gameOverBean.gamecosttime;
					int temp = sec / 3600;
					if (temp > 0)
					{
						time += temp + "小时";
						sec = sec % 3600;
					}
					temp = sec / 60;
					if (temp > 0)
					{
						time += temp + "分";
						sec = sec % 60;
					}
					temp = sec;
					if (temp > 0)
					{
						time += temp + "秒";
					}
					text_useTime.text = "本局游戏历时" + time + gameOverBean.gameround + "轮次";

					for (int i = 0; i < 5; i++)
					{
						Transform skin = skins[i];
						int childs2 = skin.childCount;
						for (int j = 0; j < childs2; j++)
						{
							Destroy(skin.GetChild(j).gameObject);
						}
						Text nickname = nicknames[i];
						GameObject scoreBox = scoreBoxs[i];
						Text score = scores[i];
						// The bean's player list decides the slot order. Each entry is matched to
						// a seat by playerId to get its skins and nickname.
						if (i < gameOverBean.playerlist.Count)
						{
							GameOverPlayerBean bean = gameOverBean.playerlist[i];
							CatanPlayerControl p = null;
							foreach (CatanPlayerControl pc in playerControls)
							{
								if (pc.playerId == bean.playerId)
								{
									p = pc;
									break;
								}
							}
							foreach (string skinUrl in p.skinUrlList)
							{
								GameObject go = Instantiate(Prefab_Skin);
								Image img = go.GetComponent<Image>();
								go.transform.SetParent(skin, false);
								img.GetComponent<AsyncImageDownload>().SetAsyncImage(skinUrl, img);
							}
							nickname.text = p.nicknameLabel.text;
							scoreBox.SetActive(true);
							score.text = bean.score + "分";
							// The experience, gold and standing rewards are shown only for the
							// local user's entry.
							if (bean.playerId == NetManager.Instance().userData.userid)
							{
								text_exp.text = bean.addExp + "";
								text_gold.text = bean.addGold + "";
								text_fight.text = bean.addStanding + "";

								if (GameSettingControl.Instance().mode == GameMode.Online)
								{
									// In online mode, a negative standing change may offer
									// btn_zlbh, and any other value may offer btn_zsjl. Each is
									// shown only if CommonFunc.CouldPlayAdInGame allows it for
									// that case.
									if (bean.addStanding < 0)
									{
										if (CommonFunc.CouldPlayAdInGame(false))
										{
											btn_zlbh.SetActive(true);
										}
									}
									else
									{
										if (CommonFunc.CouldPlayAdInGame(true))
										{
											btn_zsjl.SetActive(true);
										}
									}
								}
							}
						}
						else
						{
							nickname.gameObject.SetActive(false);
							scoreBox.SetActive(false);
						}
					}

					// The win sound plays for the winner, and also whenever meSeat is -1.
					if (gameOverBean.winnerId == NetManager.Instance().userData.userid || meSeat==-1)
					{
						audioPlayer.playSound(sound_win);
					}
					else
					{
						audioPlayer.playSound(sound_lose);
					}
				}
			});
		}

		public void Btn_SurrenderGame()
		{
			view_SureSurrender.SetActive(true);
		}
		public void Btn_CancelSurrender_Click()
		{
			view_SureSurrender.SetActive(false);
		}
		public void Btn_SureSurrender_Click()
		{
			view_SureSurrender.SetActive(false);
			// Surrender is sent as code 310, with the body holding a separate JSON string that
			// carries the local player's id.
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("code", 310);

			Dictionary<string, object> dict2 = new Dictionary<string, object>();
			dict2.Add("playerId", NetManager.Instance().userData.userid);
			dict.Add("body", JsonMapper.ToJson(dict2));

			NetManager.Instance().SendMsgByRoom(JsonMapper.ToJson(dict));
		}

		private void ShowToastInfo(string info)
		{
			toastView.SetActive(true);
			text_toast.text = info;
		}

		public void Btn_Road_Click()
		{
			audioPlayer.playSound(sound_buyCreate);
			// In guide mode the button works only at its own guide step (2 here) and hides that
			// step's hint before advancing.
			if(GameSettingControl.Instance().mode == GameMode.Guide)
			{
				if (guideStep != 2)
					return;
				guideView.transform.GetChild(1).gameObject.SetActive(false);
				ShowNextStepInPage();
			}
			ChooseAction(2);
		}

		public void Btn_Build_Click()
		{
			audioPlayer.playSound(sound_buyCreate);
			if (GameSettingControl.Instance().mode == GameMode.Guide)
			{
				if (guideStep != 4)
					return;
				guideView.transform.GetChild(3).gameObject.SetActive(false);
				ShowNextStepInPage();
			}
			ChooseAction(1);
		}

		public void Btn_LevelUp_Click()
		{
			audioPlayer.playSound(sound_buyCreate);
			if (GameSettingControl.Instance().mode == GameMode.Guide)
			{
				if (guideStep != 6)
					return;
				guideView.transform.GetChild(5).gameObject.SetActive(false);
				ShowNextStepInPage();
			}
			ChooseAction(3);
		}


		public void Btn_BuyCard_Click()
		{
			audioPlayer.playSound(sound_buyCreate);
			if (GameSettingControl.Instance().mode == GameMode.Guide)
			{
				// Unlike the other buy buttons, this one hides its hint at step 8 but does not
				// call ShowNextStepInPage.
				if (guideStep != 8)
					return;
				guideView.transform.GetChild(6).gameObject.SetActive(false);
			}
			ChooseAction(4);
		}

		public void Btn_Bank_Click()
		{
			audioPlayer.playSound(sound_market);
			// The sound still plays, but in guide mode the bank panel never opens.
			if (GameSettingControl.Instance().mode == GameMode.Guide)
				return;
			buyResourceControl.gameObject.SetActive(true);
			buyResourceControl.PrepareView();
		}

		public void Btn_UseCards_Click()
		{
			audioPlayer.playSound(sound_useCards);
			if (GameSettingControl.Instance().mode == GameMode.Guide)
				return;
			useCardControl.gameObject.SetActive(true);
			useCardControl.PrepareView();
		}

		public void Btn_Cancel_Click()
		{
			audioPlayer.playSound(sound_btn);
			// In guide mode the return comes before the confirm view closes, so a held action bean
			// stays in place.
			if (GameSettingControl.Instance().mode == GameMode.Guide)
				return;
			view_Sure.SetActive(false);
			actionBeanHold = null;
		}
	}
}
