/*
 * Debug panel for discount scheduling. It shows DiscountsManager's clock, the active discount and
 * its remaining time or cooldown, and it collects log lines. Opening the panel puts the local save
 * into debug-discount mode. The buttons move the saved debug clock forward, and Process asks the
 * manager to run its discount and value-pack steps. A static instance and a static stash let Log
 * be called before the panel exists. Stashed text is drawn on the first Log after the instance is
 * set, and closing the panel turns debug mode off.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuDiscounts : MonoBehaviour
{
    [SerializeField] private TextV2 time;
    [SerializeField] private TextV2 timeleft;
    [SerializeField] private TextV2 discount;
    [SerializeField] private RectTransform logZone;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private Button close;
    [SerializeField] private Button process;
    [SerializeField] private List<Button> timeControllButtons;
    [SerializeField] private Font logsFont;
    [SerializeField] private Button printCurrent;
    [SerializeField] private Button btnSkip;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Log uses it to choose between stashing a line and
    /// drawing it.
    /// </summary>
    private static DebugMenuDiscounts instance;
    /// <summary>
    /// Static so it outlives panel instances. It collects newline-terminated lines until a panel
    /// can draw them.
    /// </summary>
    private static string logStash = string.Empty;
    /// <summary>
    /// Captured from the label's designed text in Awake so that later updates append to a fixed
    /// prefix rather than to their own output.
    /// </summary>
    private string discountPrefix;

    public static void Log(string log)
    {
        string fullLog = log + Environment.NewLine;
        if (instance == null)
        {
            //LOG от DiscountsManager может дойти раньше, чем дебагменю будет отрисовано
            logStash += fullLog;
        }
        else
        {
            if(!string.IsNullOrEmpty(logStash))
            {
                // Pending lines are drawn before the new one so the log keeps its order.
                instance.LogInternal(logStash);
                logStash = string.Empty;
            }
            instance.LogInternal(fullLog);
        }
    }

    private void LogInternal(string log)
    {
        // Each call adds a new GameObject with a Text under logZone. Nothing here removes entries,
        // so the list grows with every call.
        GameObject go = new GameObject("log");

        Text label = go.AddComponent<Text>();
        label.text = log;
        label.color = Color.green;
        label.fontStyle = FontStyle.Bold;
        label.fontSize = 15;
        label.font = logsFont;
        go.transform.SetParent(logZone.transform, false);
        UpdateText();
    }

    private void Awake()
    {
        discountPrefix = discount.text;

        instance = this;

        // Runs after instance is set, so this call also flushes anything stashed before the panel
        // existed.
        Log("Awake DiscountsDebugMenu");

        close.onClick.AddListener(CloseClick);
        process.onClick.AddListener(ProcessClick);
        printCurrent.onClick.AddListener(PrintCurrentClick);
        btnSkip.onClick.AddListener(OnButtonSkipClick);

        // Seeds the debug clock from the manager's Now only when debug mode was not already on, so
        // a clock moved in an earlier session is kept.
        if(!Settings.Instance.LocalSave.IsDebugDiscounts)
        {
            Settings.Instance.LocalSave.DebugDiscountsTime = DiscountsManager.Instance.Now;
        }
        Settings.Instance.LocalSave.IsDebugDiscounts = true;

        foreach (Button btn in timeControllButtons)
        {
            btn.onClick.AddListener(() => TimeControllButtonClick(btn));
        }

        UpdateText();
    }

    private void PrintCurrentClick()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("Start sequence");

        PrintSequence(builder, DiscountsManager.Instance.SequenceStart);
        builder.AppendLine("Random sequence");

        PrintSequence(builder, DiscountsManager.Instance.SequenceRandom);

        Discount.Log(builder.ToString());
    }

    private void PrintSequence(StringBuilder builder, Discount.ISequence sequence)
    {
        foreach (Discount.ISequenceItem item in sequence.Discounts)
        {
            // Each line starts with [+] or [x], depending on IsElementAvailable for that item,
            // followed by its ID and elements.
            builder.Append(sequence.IsElementAvailable(item, DiscountsManager.Instance) ? "[+] " : "[x] ");
            builder.Append(item.ID.ToString());
            builder.Append(" ");
            foreach (Discount.IElement e in item.Elements)
            {
                builder.Append(e.ToString());
                builder.Append(" ");
            }
            builder.AppendLine();
        }
    }

    private void TimeControllButtonClick(Button btn)
    {
        string label = btn.GetComponentInChildren<TextV2>().text;

        // The button's own label is the number of seconds to add. A non-integer label makes
        // int.Parse throw, and a negative one moves the clock back.
        int seconds = int.Parse(label);

        // Only the saved debug clock moves here. Nothing in this method calls the manager's
        // processing.
        Settings.Instance.LocalSave.DebugDiscountsTime += TimeSpan.FromSeconds(seconds);

        UpdateText();
    }

    private void ProcessClick()
    {
        DiscountsManager.Instance.ProcessDiscounts();
        DiscountsManager.Instance.ProcessValuePack();

        UpdateText();
    }

    private void OnButtonSkipClick()
    {
        TimeSpan skipTime = TimeSpan.Zero;
        if (DiscountsManager.Instance.CurrentDiscount == null)
        {
            // With no active discount, skip jumps straight to the end of the cooldown, if it is still
            // ahead; otherwise it jumps to the end of the running discount.
            skipTime = DiscountsManager.Instance.CooldownCompleteDate.Value - DiscountsManager.Instance.Now;
            // Clamped so that an already finished cooldown never moves the clock back. For
            // example, a cooldown that ended 30 s ago gives -30 s, which becomes 0.
            if (skipTime < TimeSpan.Zero)
                skipTime = TimeSpan.Zero;
        }
        else
        {
            // Advances by the active discount's remaining time, which lands the clock at its end.
            skipTime = DiscountsManager.Instance.DiscountTimeleft;
        }
        Settings.Instance.LocalSave.DebugDiscountsTime += skipTime;
        UpdateText();
    }

    private void UpdateText()
    {
        time.text = string.Concat(DiscountsManager.Instance.Now.ToString("dd MMM HH:mm:ss"));
        if (DiscountsManager.Instance.CurrentDiscount == null)
        {
            discount.text = discountPrefix + " NULL";
            // CooldownCompleteDate is read with .Value, so it must have a value whenever no
            // discount is active, or this line throws.
            TimeSpan timeRemain = DiscountsManager.Instance.CooldownCompleteDate.Value - DiscountsManager.Instance.Now;
            if(DiscountsManager.Instance.CooldownCompleteDate.Value < DiscountsManager.Instance.Now)
            {
                timeRemain = TimeSpan.Zero;
            }
            timeleft.text = "Remaining cooldown: " + TimeUtils.GetFormatTimerTextHMS(timeRemain);
        }
        else
        {
            discount.text = discountPrefix + " " + DiscountsManager.Instance.CurrentDiscount.Element.ToString();
            TimeSpan timeRemain = DiscountsManager.Instance.DiscountTimeleft;
            timeleft.text = "Remaining current: " + TimeUtils.GetFormatTimerTextHMS(timeRemain);
        }
    }

    private void CloseClick()
    {
        // Turning the flag off here means the next Awake reseeds the debug clock from the
        // manager's Now.
        Settings.Instance.LocalSave.IsDebugDiscounts = false;
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Lets Log go back to stashing instead of drawing into a destroyed panel.
        instance = null;
    }
}
