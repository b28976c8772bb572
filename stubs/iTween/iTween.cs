// Stand-in for the iTween library: MoveTo, ScaleTo and ValueTo add a tween component to the target
// that, after "delay" seconds, moves it in world space ("x"/"y"), scales it ("x") or counts "from" to "to" (sent each frame as the "onupdate" message) over "time"
// seconds of game time, then sends "oncomplete" (with "oncompleteparams") to "oncompletetarget" or
// the target. Every ease type runs linearly.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutSine
    }

    private Hashtable _args;
    private string _kind;
    private float _time;
    private float _delay;
    private float _elapsed;
    private bool _begun;
    private Vector3 _from;
    private Vector3 _to;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value");
    }

    // Stopped tweens send no oncomplete.
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            Destroy(tween);
    }

    public static int Count(GameObject target)
    {
        return target.GetComponents<iTween>().Length;
    }

    private static void Launch(GameObject target, Hashtable args, string kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._args = args;
        tween._kind = kind;
        tween._time = Convert.ToSingle(args["time"]);
        tween._delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed < _delay)
            return;
        if (!_begun)
            Begin();
        float t = _time > 0f ? Mathf.Clamp01((_elapsed - _delay) / _time) : 1f;
        Vector3 v = _from + (_to - _from) * t;
        if (_kind == "value")
            Send("onupdate", v.x);
        else if (_kind == "scale")
            transform.localScale = v;
        else
            transform.position = v;
        if (t >= 1f)
        {
            Destroy(this);
            Send("oncomplete", _args["oncompleteparams"]);
        }
    }

    // The start values are taken when the delay ends, so earlier tweens on the target are done.
    private void Begin()
    {
        _begun = true;
        if (_kind == "value")
        {
            _from = new Vector3(Convert.ToSingle(_args["from"]), 0f, 0f);
            _to = new Vector3(Convert.ToSingle(_args["to"]), 0f, 0f);
            return;
        }
        _from = _kind == "scale" ? transform.localScale : transform.position;
        _to = _from;
        if (_args.Contains("x"))
            _to.x = Convert.ToSingle(_args["x"]);
        if (_args.Contains("y"))
            _to.y = Convert.ToSingle(_args["y"]);
    }

    private void Send(string messageKey, object value)
    {
        if (!_args.Contains(messageKey))
            return;
        GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
        target.SendMessage((string)_args[messageKey], value, SendMessageOptions.DontRequireReceiver);
    }
}
