using UnityEngine;

/// <summary>
/// A row of the event's leaderboard.
/// </summary>
public class WeeklyEventPanel : MonoBehaviour
{
    [SerializeField] private TextV2 positionText;
    [SerializeField] private TextV2 deckText;
    [SerializeField] private TextV2 nickText;
    [SerializeField] private TextV2 bestText;
    [SerializeField] private TextV2 totalText;
    [SerializeField] private GameObject meMark;

    /// <summary>
    /// index is the place from 0; -1 is a place outside the top.
    /// </summary>
    public void Init(int index, string deck, string nick, string best, string total)
    {
        positionText.text = index < 0 ? "-" : (index + 1).ToString();
        deckText.text = deck;
        nickText.text = nick;
        bestText.text = best;
        totalText.text = total;
        meMark.SetActive(false);
    }

    public void MarkAsMe()
    {
        meMark.SetActive(true);
    }
}
