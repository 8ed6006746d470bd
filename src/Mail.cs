/*
 * Mail inbox window that pools MailList rows and fills them from the server. Open shows the canvas
 * and the loading overlay and requests the list. InitMailList parses the response, sets the user's
 * mail count, fills one row per mail and hides the rest. Receiving a mail through a row's button
 * decrements the count and hides that row once the server answers.
 */
using AlsaVo;
using System;
using System.Collections.Generic;
using UnityEngine;


public class Mail : MonoBehaviour
{
    public Transform listParent;

    public MailList ori;
    private List<MailList> list;
    public Sprite spriteExample;

    private Canvas canvas;

    private static Mail instance;
    public static Mail Instance => instance;

    public void Open()
    {
        canvas.enabled = true;
        CommonLoading.Instance.Show();
        User.GetNewMailList(InitMailList);
    }

    /// <summary>
    /// Response shape: a list of mails, each with an id, a nested json object holding title,
    /// message and item count, and a creation time.
    /// </summary>
    [Serializable]
    public class JsonMails: JsonBase
    {
        public JsonMail[] list;
    }

    [Serializable]
    public class JsonMail
    {
        public int mail_id;
        public JsonMailInner json;
        public string create_time;
    }
    [Serializable]
    public class JsonMailInner
    {
        public string title;
        public string message;
        public int count;
    }

    private void InitMailList(Response res)
    {
        CommonLoading.Instance.Close();
        // JsonUtility fills only the fields whose names match the response keys.
        var data = JsonUtility.FromJson<JsonMails>(res.resultText);

        User.MailCount = data.list.Length; ;
        for (int i = 0; i < data.list.Length; i++)
        {
            // RoundtripKind keeps any UTC or offset marker in the string, so ToLocalTime below
            // converts correctly before the date is formatted as year-month-day.
            DateTime date = DateTime.Parse(data.list[i].create_time, null, System.Globalization.DateTimeStyles.RoundtripKind);

            // Rows are reused by position; mail beyond the pooled rows (one original plus
            // nineteen copies, twenty at first) gets a new row in the pool.
            if (i >= list.Count) list.Add(Instantiate(ori, listParent));
            list[i].Init(data.list[i].mail_id, data.list[i].json.title, data.list[i].json.message, date.ToLocalTime().ToString("yyyy-MM-dd"), data.list[i].json.count, spriteExample);
        }
        // Hides pooled rows left over from a longer earlier list.
        for (int i = data.list.Length; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(false);
        }
    }

    public void OnClickReceive(int mailId, MailList mail)
    {
        CommonLoading.Instance.Show();
        User.ReceiveMail(mailId, (res) =>
        {
            // The count and the row change only in the success callback; the response body is not
            // read.
            User.MailCount--;
            mail.gameObject.SetActive(false);
            CommonLoading.Instance.Close();
        });
    }

    void Awake()
    {
        // Only the first instance builds the pool and becomes Instance. The template ori is kept
        // as row 0 and stays hidden until used.
        if(instance == null)
        { 
            canvas = GetComponent<Canvas>();
            instance = this;
            list = new List<MailList>();
            list.Add(ori);
            ori.gameObject.SetActive(false);

            for (int i = 0; i < 19; i++)
            {
                list.Add(Instantiate(ori, listParent));
            }
        }
    }


}
