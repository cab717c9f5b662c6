// Replacement for iTween: MoveTo, FadeTo and Stop, tweened frame by frame by a component on the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeOutSine,
        easeInOutSine,
        easeOutExpo
    }

    bool m_fade;
    bool m_done;
    bool m_started;
    float m_time;
    float m_speed;
    float m_delay;
    float m_elapsed;
    EaseType m_ease;
    string m_oncomplete;

    Vector3 m_from;
    Vector3 m_to;

    float m_alpha;
    SpriteRenderer[] m_sprites;
    TextMesh[] m_texts;
    float[] m_spriteAlphas;
    float[] m_textAlphas;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // Moves the target to "position" over "time" seconds (default 1) or at "speed" units per second.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (!old.m_fade)
            {
                old.Finish();
            }
        }
        iTween tween = Launch(target, args);
        // Only "position" is read, unlike iTween, which also takes "x", "y", "z", "path" and
        // "islocal".
        tween.m_to = (Vector3)args["position"];
        tween.m_speed = GetFloat(args, "speed", 0);
    }

    // Fades the alpha of the target's sprites and text meshes, children included, to "alpha".
    public static void FadeTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args);
        tween.m_fade = true;
        tween.m_alpha = GetFloat(args, "alpha", 0);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Finish();
        }
    }

    static iTween Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_time = GetFloat(args, "time", 1);
        tween.m_delay = GetFloat(args, "delay", 0);
        tween.m_ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
        // The message is sent with no argument to the tweened object itself, unlike iTween, which
        // also reads "oncompletetarget" and "oncompleteparams".
        tween.m_oncomplete = args["oncomplete"] as string;
        return tween;
    }

    static float GetFloat(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Finish()
    {
        m_done = true;
        Destroy(this);
    }

    void Begin()
    {
        m_started = true;
        if (m_fade)
        {
            m_sprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
            m_texts = gameObject.GetComponentsInChildren<TextMesh>();
            m_spriteAlphas = new float[m_sprites.Length];
            for (int i = 0; i < m_sprites.Length; i++)
            {
                m_spriteAlphas[i] = m_sprites[i].color.a;
            }
            m_textAlphas = new float[m_texts.Length];
            for (int i = 0; i < m_texts.Length; i++)
            {
                m_textAlphas[i] = m_texts[i].color.a;
            }
        }
        else
        {
            m_from = transform.position;
            if (m_speed > 0)
            {
                m_time = (m_to - m_from).magnitude / m_speed;
            }
        }
    }

    void Update()
    {
        if (m_done)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        if (m_elapsed < m_delay)
        {
            return;
        }
        if (!m_started)
        {
            Begin();
        }

        float t = m_time > 0 ? Math.Min(1f, (m_elapsed - m_delay) / m_time) : 1f;
        Apply(t >= 1f ? 1f : Ease(m_ease, t));
        if (t >= 1f)
        {
            Finish();
            if (!string.IsNullOrEmpty(m_oncomplete))
            {
                gameObject.SendMessage(m_oncomplete);
            }
        }
    }

    void Apply(float e)
    {
        if (!m_fade)
        {
            transform.position = m_from + (m_to - m_from) * e;
            return;
        }
        for (int i = 0; i < m_sprites.Length; i++)
        {
            if (m_sprites[i] != null)
            {
                Color c = m_sprites[i].color;
                c.a = m_spriteAlphas[i] + (m_alpha - m_spriteAlphas[i]) * e;
                m_sprites[i].color = c;
            }
        }
        for (int i = 0; i < m_texts.Length; i++)
        {
            if (m_texts[i] != null)
            {
                Color c = m_texts[i].color;
                c.a = m_textAlphas[i] + (m_alpha - m_textAlphas[i]) * e;
                m_texts[i].color = c;
            }
        }
    }

    // The eased share of the way at t in [0, 1], with iTween's formulas.
    static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return -t * (t - 2);
            case EaseType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine:
                return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
            case EaseType.easeOutExpo:
                return (float)(1 - Math.Pow(2, -10 * t));
            default:
                return t;
        }
    }
}
