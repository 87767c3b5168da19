/*
 * Fills a post-dive comparison pane from FacebookLeaderboard.main in one of three layouts. The
 * first is a beaten high score when GetMyRank gives no rank, and the second is a beaten high score
 * set against the next friend in the list. The third is a run that missed the high score, set
 * against the player's best. Each layout sets the title, the gap, names, scores, avatars and
 * ranks, and the last two also show how far the rank moved.
 */
using UnityEngine;

public class FacebookPostgameComparisonPane : MonoBehaviour {

	public tk2dTextMesh paneTitle;
	public tk2dTextMesh paneScore;
	public tk2dTextMesh leftRank;
	public tk2dTextMesh rightRank;
	public tk2dTextMesh leftName;
	public tk2dTextMesh rightName;
	public tk2dTextMesh leftScore;
	public tk2dTextMesh rightScore;
	public tk2dTextMesh rankChange;
	
	public Renderer leftAvatar;
	public Renderer rightAvatar;
	
	public void UpdatePane () {
		// A GetMyRank of zero or less with a new best compares the player with themselves, so both
		// ranks are fixed at #1 and the change always reads =#.
		if(FacebookLeaderboard.main.GetMyRank() <= 0 && FacebookLeaderboard.main.lastScore > FacebookLeaderboard.main.oldHighScore){
			paneTitle.text = "Highscore improved\nby:              ";
			// The #,##0 format groups thousands, so a gain of 12345 shows as 12,345.
			paneScore.text = (FacebookLeaderboard.main.lastScore - FacebookLeaderboard.main.oldHighScore).ToString("#,##0");
			
			leftName.text = "New Best";
			rightName.text = "Old Best";
			
			leftScore.text = FacebookLeaderboard.main.lastScore.ToString("#,##0");
			rightScore.text = FacebookLeaderboard.main.oldHighScore.ToString("#,##0");
			
			StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, leftAvatar));
			StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, rightAvatar));
			
			rankChange.text = "=#";
			// This green is the same colour used below for a kept or risen rank.
			rankChange.color = new Color(3f/255, 103f/255, 15f/255);
			
			leftRank.text = "#1.";
			rightRank.text = "#1.";
		}
		else{
			if(FacebookLeaderboard.main.lastScore > FacebookLeaderboard.main.oldHighScore){
				FacebookFriend nextUp = FacebookLeaderboard.main.GetNextFriendInList();
				paneTitle.text = "to pass " + nextUp.firstName;
				// The gap is the friend's score minus the new score, which is what is still needed
				// to pass them.
				paneScore.text = (nextUp.score - FacebookLeaderboard.main.lastScore).ToString("#,##0");
				
				leftName.text = FacebookLeaderboard.main.GetMe().firstName;
				rightName.text = nextUp.firstName;
				
				leftScore.text = FacebookLeaderboard.main.lastScore.ToString("#,##0");
				rightScore.text = nextUp.score.ToString("#,##0");
				
				StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, leftAvatar));
				StartCoroutine(Utilities.LoadAvatarImage(nextUp.avatarUrl, rightAvatar));
				
				leftRank.text = "#" + FacebookLeaderboard.main.GetRankOfScore(FacebookLeaderboard.main.lastScore).ToString() + ".";
				rightRank.text = "#" + FacebookLeaderboard.main.GetRankOfScore(nextUp.score).ToString() + ".";
			}
			else{
				paneTitle.text = "to pass highscore";
				paneScore.text = (FacebookLeaderboard.main.GetHighScore() - FacebookLeaderboard.main.lastScore).ToString("#,##0");
				
				leftName.text = "Latest";
				rightName.text = "Best";
				
				leftScore.text = FacebookLeaderboard.main.lastScore.ToString("#,##0");
				rightScore.text = FacebookLeaderboard.main.GetHighScore().ToString("#,##0");
				
				StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, leftAvatar));
				StartCoroutine(Utilities.LoadAvatarImage(FacebookLeaderboard.main.GetMe().avatarUrl, rightAvatar));
				
				leftRank.text = "#" + FacebookLeaderboard.main.GetRankOfScore(FacebookLeaderboard.main.lastScore).ToString() + ".";
				rightRank.text = "#" + FacebookLeaderboard.main.GetRankOfScore(FacebookLeaderboard.main.GetHighScore()).ToString() + ".";
			}
			// This is the rank of the old best minus the rank of the latest score. Old rank 5 and
			// new rank 3 give +2# in green, while 3 and 5 give -2# in red.
			int change = FacebookLeaderboard.main.GetRankOfScore(FacebookLeaderboard.main.oldHighScore) - FacebookLeaderboard.main.GetRankOfScore(FacebookLeaderboard.main.lastScore);
			if(change == 0){
				rankChange.text = "=#";
				rankChange.color = new Color(3f/255, 103f/255, 15f/255);
			}
			else if(change > 0){
				rankChange.text = "+" + Mathf.Abs(change) + "#";
				rankChange.color = new Color(3f/255, 103f/255, 15f/255);
			}
			else{
				rankChange.text = "-" + Mathf.Abs(change) + "#";
				rankChange.color = new Color(133f/255, 2f/255, 2f/255);
			}
		}
	}
}
