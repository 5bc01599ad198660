/*
 * Fills the stage info panel each time the menu adds the Stage_info view, rather than on Unity's
 * own OnEnable. The description, start button parameter and title all come from
 * StageInfoController's current mission, and the mission sprite is shown only when that mission is
 * cleared. The lower half shows the rank-1 leaderboard friend's thumbnail, name, score, character
 * and equipment. All of these widgets are hidden when the leaderboard dictionary is null or empty.
 * Awake subscribes to the static MenuController.OnViewAdded event and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageInfoViewController : MonoBehaviour {
	public UILabel missionDesc;
	public MenuBtn startBtn;
	public UILabel titleLabel;
	public UISprite missionSpr;

	// Score
	public UISprite charSpr;
	public UITexture playerTex;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UISprite equSpr;

	/// <summary>
	/// Other view types are ignored, so the panel refreshes only when Stage_info is added.
	/// </summary>
	void ev_viewAdded(UIViewType type) {
		if (type == UIViewType.Stage_info) _OnEnable();
	}

	void Awake() {
		MenuController.OnViewAdded += ev_viewAdded;
	}

	void OnDestroy() {
		MenuController.OnViewAdded -= ev_viewAdded;
	}

	void _OnEnable () {
		missionDesc.text = StageInfoController.GetInstance().getMissionDesc(StageInfoController.GetInstance().CurrentMission);
		startBtn.parameter = StageInfoController.GetInstance().CurrentMission;
		// A sub-stage gets " - " plus its sub number; a main stage gets an empty suffix. For
		// example, if getStageNum returns 4 and getStageSubNum returns 1 for a sub-stage, the
		// title reads "STAGE 4 - 1".
		titleLabel.text = string.Format("STAGE {0}{1}", StageInfoController.GetInstance().getStageNum(StageInfoController.GetInstance().CurrentMission), StageInfoController.GetInstance().isSubStage(StageInfoController.GetInstance().CurrentMission) ? " - " + StageInfoController.GetInstance().getStageSubNum(StageInfoController.GetInstance().CurrentMission) : string.Empty);
		// The EX1 key replaces whatever title was composed above.
		if(StageInfoController.GetInstance().CurrentMission == "EX1") titleLabel.text = string.Format("STAGE EX-1");

		if (StageInfoController.GetInstance().isCurrentMissionCleared()) {
			missionSpr.enabled = true;
		} else {
			missionSpr.enabled = false;
		}

		// score

		if (KakaoGameFriends.Instance.leaderboardFriends != null &&
		    KakaoGameFriends.Instance.leaderboardFriends.Count > 0) {
			// All five widgets are re-enabled first, because an earlier empty leaderboard or a
			// friend without public data may have hidden them.
			playerTex.enabled = true;
			nameLabel.enabled = true;
			scoreLabel.enabled = true;
			charSpr.enabled = true;
			equSpr.enabled = true;
			// Only the first entry with rank 1 is used, and the loop stops there. If no entry has
			// rank 1, the labels keep their previous text.
			foreach(KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> item in KakaoGameFriends.Instance.leaderboardFriends) {
				if (item.Value.rank == 1) {
					RequestsController.Instance.getThumbnailRequest(item.Value.profileImageUrl, playerTex);
					// friendNickName wins when it is set; a null or empty value falls back to
					// nickname.
					nameLabel.text = string.IsNullOrEmpty(item.Value.friendNickName) ? item.Value.nickname : item.Value.friendNickName;
					scoreLabel.text = item.Value.seasonScore.ToString();
					// Without public data the character and equipment sprites are hidden, so they
					// show nothing of the previous rank-1 friend.
					if (item.Value.publicData != null && item.Value.publicData.Length > 0) {
						int charNum = RADP.getCharNum(item.Value.publicData);
						charSpr.spriteName = Strings.SpriteNames.CharSmall(charNum);

						int equNum = RADP.getEquNum(item.Value.publicData);
						// An equipment number of 0 hides the sprite, and any other number selects
						// a sprite name through Strings.SpriteNames.Equ.
						if (equNum != 0) {
							equSpr.enabled = true;
							equSpr.spriteName = Strings.SpriteNames.Equ(equNum);
						} else {
							equSpr.enabled = false;
						}
					} else {
						charSpr.enabled = false;
						equSpr.enabled = false;
					}
					break;
				}
			}
		} else {
			playerTex.enabled = false;
			nameLabel.enabled = false;
			scoreLabel.enabled = false;
			charSpr.enabled = false;
			equSpr.enabled = false;
		}
	}
}
