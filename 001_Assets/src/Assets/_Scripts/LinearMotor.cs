/*
 * Integrates a one-dimensional velocity that accelerates toward a signed top speed under input and
 * slows by friction without input. Each call returns the distance covered in that step.
 */
using System;
using UnityEngine;

public class LinearMotor
{
    private double m_maxSpeed;
    private double m_maxSpeedSign;
    private double m_velocity;

    public LinearMotor(double maxSpeed)
    {
        SetMaxSpeed(maxSpeed);
        m_velocity = 0;
    }

    public void SetMaxSpeed(double maxSpeed)
    {
        // Stores the sign and the magnitude separately, and magnitudes below 0.01 become 0.01. A
        // zero max speed has sign 0, which cancels all input.
        m_maxSpeedSign = Math.Sign(maxSpeed);
        var maxSpeedAbs = Math.Abs(maxSpeed);
        if (maxSpeedAbs < 0.01)
        {
            m_maxSpeed = 0.01;
            return;
        }
        m_maxSpeed = maxSpeedAbs;
    }

    public void ResetInertia()
    {
        m_velocity = 0;
    }

    public double ApplyForce(double direction, double time, double maxSpeed)
    {
        SetMaxSpeed(maxSpeed);
        direction *= m_maxSpeedSign;
        m_velocity += direction * time * m_maxSpeed;

        if (Math.Abs(m_velocity) > m_maxSpeed)
        {
            m_velocity = Math.Sign(m_velocity) * m_maxSpeed;
        }

        // Example: max 90 and a step of 0.02. Full input adds 1.8 per step, reaching 90 in 50
        // steps and then moving 1.8 per step. With no input, friction removes 0.9 per step,
        // stopping in 100 steps. The distance uses the velocity from before friction.
        var distance = m_velocity * time;

        if (Math.Abs(direction) < 0.001)
        {
            var friction = 0.5 * time * m_maxSpeed;

            if (Math.Abs(m_velocity) < friction)
            {
                m_velocity = 0;
                return distance;
            }
            m_velocity -= Math.Sign(m_velocity) * friction;
        }

        return distance;
    }
}
