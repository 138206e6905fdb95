/*
 * Keeps a stack of notices for item gains and losses. AddMessage wraps a sprite and count in a
 * record, moves each existing record up one row, then starts the new one at row 0; each fixed step
 * every record eases toward its row's height, fades by the opacity curve, and destroys its UI
 * object when its time runs out. Awake must run first, as it sets the static instance and the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InventoryMessageLine : MonoBehaviour
{
    private static InventoryMessageLine Instance;

    public GameObject messageObjectPrefab;
    public RectTransform messageField;
    private List<InventoryMessageRecord> messageList;

    void Awake()
    {
        messageList = new List<InventoryMessageRecord>();
        Instance = this;
    }

    void FixedUpdate()
    {
        if (messageList.Count > 0)
        {
            foreach (var record in messageList)
            {
                record.UpdateMessage(Time.fixedDeltaTime);
            }

            // Records all get lifetime 7 and the same steps, so they end in insertion order; one
            // ended head is dropped per step.
            if (messageList[0].ended)
            {
                messageList.RemoveAt(0);
            }
        }
    }

    private void _AddMessage(InventoryMessageRecord _record)
    {
        for (int i = 0; i < messageList.Count; i++)
        {
            messageList[i].ShiftMessage();
        }

        messageList.Add(_record);
        // Lifetime 7 overrides the default of 8.
        _record.StartMessage(messageObjectPrefab, messageField, 7);
    }

    public static void AddMessage(Sprite _sprite, int _count)
    {
        InventoryMessageRecord itemRecord = new InventoryMessageRecord(_sprite, _count);

        Instance._AddMessage(itemRecord);
    }

    public class InventoryMessageRecord
    {
        public Sprite sprite;
        public int count;
        public InventoryMessage messageObject;

        private float timer;
        public float lifeTime = 8;
        public bool started;
        public bool ended;

        /// <summary>
        /// Target height is 40 + row * 55, so row 2 aims at 150.
        /// </summary>
        private int vertPositionRow;
        private float vertPosition;
        private float vertPositionVelocity;

        public InventoryMessageRecord(Sprite _sprite, int _count)
        {
            sprite = _sprite;
            count = _count;
        }

        public void StartMessage(GameObject _messageObjectPrefab, RectTransform _messageField, float _lifeTime)
        {
            // A second start would spawn a second UI object.
            if (started)
                return;

            GameObject newMessage = Instantiate(_messageObjectPrefab);

            messageObject = newMessage.GetComponent<InventoryMessage>();
            messageObject.rtform.SetParent(_messageField, false);

            vertPosition = 40;

            messageObject.rtform.anchoredPosition = new Vector2(0, vertPosition);

            // Negative counts show in red as they are; others get a plus sign in green, so 3 shows
            // +3 and 0 shows +0.
            messageObject.SetMessage(sprite, count < 0 ? count.ToString() : "+" + count.ToString(), count < 0 ? new Color(0.75f, 0, 0) : new Color(0, 0.75f, 0));

            timer = 0;
            lifeTime = _lifeTime;
            started = true;
        }

        public void UpdateMessage(float _deltaTime)
        {
            if (ended || !started)
                return;

            if (timer < lifeTime)
            {
                vertPosition = Mathf.SmoothDamp(vertPosition, 40 + vertPositionRow * 55, ref vertPositionVelocity, _deltaTime);
                messageObject.rtform.anchoredPosition = new Vector2(0, vertPosition);

                // The curve is sampled by elapsed seconds, so its keys from 0 to 7 set the fade in
                // and out.
                var alpha = messageObject.opacityCurve.Evaluate(timer);
                Color imgColor = messageObject.image.color;
                Color textColor = messageObject.text.color;

                imgColor.a = alpha;
                textColor.a = alpha;

                messageObject.image.color = imgColor;
                messageObject.text.color = textColor;

                timer += _deltaTime;
            }
            else
            {
                // Only the UI object goes here; the record stays listed until it reaches the head.
                DestroyMessage();
            }
        }

        public void ShiftMessage()
        {
            vertPositionRow++;
        }

        public void DestroyMessage()
        {
            if (ended)
                return;

            if (messageObject != null)
                Destroy(messageObject.rtform.gameObject);

            ended = true;
        }
    }
}
