/*
 * Runs timed steps one at a time. Queue starts an item at once when none is running and otherwise
 * holds it in a FIFO queue. The owner must call Update each frame; it adds Time.deltaTime, and
 * once the timer passes the item's duration it runs endFunc, then dequeues the next item and runs
 * its startFunc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FunctionSequence
{
    private SequenceItem m_currentFunctionSequence;
    private float m_functionSequenceTimer;

    private Queue<SequenceItem> m_functionSequenceQueue = new Queue<SequenceItem>();

    public delegate void SequenceFunction();

    public class SequenceItem
    {
        public SequenceFunction startFunc;
        public SequenceFunction endFunc;

        public float duration;

        public SequenceItem(SequenceFunction startFunc, SequenceFunction endFunc, float duration)
        {
            this.startFunc = startFunc;
            this.endFunc = endFunc;
            this.duration = duration;
        }
    }

    public void Update()
    {
        if (m_currentFunctionSequence != null)
        {
            m_functionSequenceTimer += Time.deltaTime;

            // With duration 1.0 and 0.02 seconds per frame, the item ends on the frame where the
            // timer first exceeds 1.0; the overshoot is dropped when the timer resets.
            if (m_currentFunctionSequence.duration < m_functionSequenceTimer)
            {
                m_functionSequenceTimer = 0.0f;

                if (m_currentFunctionSequence.endFunc != null)
                {
                    // An item queued from inside endFunc goes into the queue, because the current
                    // item is still set at this point, and it is dequeued just below.
                    m_currentFunctionSequence.endFunc();
                }

                m_currentFunctionSequence = null;

                if (m_functionSequenceQueue.Count > 0)
                {
                    m_currentFunctionSequence = m_functionSequenceQueue.Dequeue();

                    if (m_currentFunctionSequence.startFunc != null)
                    {
                        m_currentFunctionSequence.startFunc();
                    }
                }

            }
        }
    }

    public void Queue(SequenceItem sequence)
    {
        if (m_currentFunctionSequence == null)
        {
            m_currentFunctionSequence = sequence;

            if (m_currentFunctionSequence.startFunc != null)
            {
                m_currentFunctionSequence.startFunc();
            }

            m_functionSequenceTimer = 0.0f;
        }
        else
        {
            m_functionSequenceQueue.Enqueue(sequence);
        }
    }
}
