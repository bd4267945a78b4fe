/*
 * Holds delayed callbacks; each fires once its duration in seconds has passed since its start time
 * and is then dropped. An owner must call UpdateLoop every frame, and each call fires at most one
 * finished job: the last finished one in array order. Jobs attached to a mission are removed
 * whenever a mission loads or unloads. The array is rebuilt on every add and remove, so its length
 * equals the job count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeJobs
{
	public class JobData
	{
		public float time;
		public bool attachedWithMission;
		public Action callback;
		/// <summary>
		/// -1 means unset, and AddJob then stamps the current real time since startup.
		/// </summary>
		public float startTime = -1;
	}

	private JobData[] jobs;

	public void UpdateLoop()
	{
		if (jobs == null) return;

		JobData finishedJob = null;

		for(int i = 0; i < jobs.Length; i++)
		{
			JobData job = jobs[i];

			if(Time.realtimeSinceStartup >= job.startTime)
			{
				float elapsedTime = Time.realtimeSinceStartup - job.startTime;

				// Example: a job with start time 10 and time 3 counts as finished once real time
				// since startup reaches 13.
				if(elapsedTime >= job.time)
				{
					finishedJob = job;
				}
			}
		}

		if(finishedJob != null)
		{
			// The callback runs before removal. When several jobs are due, they fire one per call
			// on later frames.
			finishedJob.callback();
			RemoveJob(finishedJob);
		}
	}

	public void OnMissionLoaded()
	{
		if (jobs == null) return;

		List<JobData> jobsToRemove = new List<JobData>();

		for (int i = 0; i < jobs.Length; i++)
		{
			if(jobs[i].attachedWithMission == true)
			{
				jobsToRemove.Add(jobs[i]);
			}
		}

		foreach(JobData job in jobsToRemove)
		{
			RemoveJob(job);
		}
	}

	public void OnMissionUnloaded()
	{
		if (jobs == null) return;

		List<JobData> jobsToRemove = new List<JobData>();

		for (int i = 0; i < jobs.Length; i++)
		{
			if (jobs[i].attachedWithMission == true)
			{
				jobsToRemove.Add(jobs[i]);
			}
		}

		foreach (JobData job in jobsToRemove)
		{
			RemoveJob(job);
		}
	}

	public void AddJob(JobData job)
	{
		if (job == null) return;
		if(job.startTime == -1)
			job.startTime = Time.realtimeSinceStartup;

		if (jobs == null)
			jobs = new JobData[1];
		else
			ResizeJobsArray();
		
		jobs[jobs.Length - 1] = job;
	}

	public void RemoveJob(JobData job)
	{
		if (jobs == null) return;

		List<JobData> tempJobs = new List<JobData>();
		for (int i = 0; i < jobs.Length; i++)
		{
			tempJobs.Add(jobs[i]);
		}

		// A job that is not in the array leaves the array untouched.
		if(tempJobs.Contains(job))
		{
			tempJobs.Remove(job);
			jobs = tempJobs.ToArray();
		}
	}

	private void ResizeJobsArray()
	{
		if (jobs == null) return;

		List<JobData> tempJobs = new List<JobData>();
		for (int i = 0; i < jobs.Length; i++)
		{
			tempJobs.Add(jobs[i]);
		}
		tempJobs.Add(null);
		jobs = tempJobs.ToArray();
	}
}
