/*
 * Stores and reads gateway projects and datapoint values through GatewayDbContext. Every method
 * opens its own short-lived context, does one lookup or write, and disposes it, so returned
 * entities are detached from any context. Datapoints are addressed by their composite key of tag
 * and project ID, with the project's Guid turned into its string form. Values of every kind are
 * stored as text, and ValueType records how to read them back. All methods except FindDatapoint
 * catch exceptions and turn them into a fallback result (false, null, zero or the current time)
 * instead of throwing.
 */
using System;
using System.Linq;
using Gateway.Models.DB;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

sealed class GatewayDataService
{
    #region Datapoint Methods
    internal Datapoint CreateDatapoint(EnergyKey tag, SampleKind valueType, string projectID, string value, DateTime timestamp)
    {
        try
        {
            Datapoint point = null;
            using (GatewayDbContext context = new GatewayDbContext())
            {
                // Skips the insert when a datapoint with this tag already exists for the project,
                // comparing tags as integers; in that case the method returns null, just as it
                // does on an exception.
                if (!context.Datapoints.Any(x => ((int)x.Tag == (int)tag && x.ProjectReferenceID == projectID)))
                {
                    point = new Datapoint()
                    {
                        Tag = tag,
                        ValueType = valueType,
                        Value = value,
                        Timestamp = timestamp,
                        ProjectReferenceID = projectID
                    };
                    context.Datapoints.Add(point);
                    context.SaveChanges();
                }
            }
            return point;
        }
        catch (Exception)
        {
            return null;
        }
    }

    internal bool UpdateFloatValue(EnergyKey tag, float value, Guid id)
    {
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                // Find takes key values in the order the context declares the composite key, Tag
                // then ProjectReferenceID, so the Guid here is the project's ID as a string.
                var datapoint = context.Datapoints.Find(
                    tag,
                    id.ToString());

                // A missing row is skipped without notice, so a true result means only that
                // nothing threw, not that a value was written.
                if (datapoint != null)
                {
                    // The float is stored as text and ValueType is set to Float, and GetFloatValue
                    // reads it back with float.Parse.
                    datapoint.Value = value.ToString();
                    datapoint.ValueType = SampleKind.Float;
                    // Timestamp records when this write happened, in UTC, not a time supplied with
                    // the value.
                    datapoint.Timestamp = DateTime.UtcNow;
                    context.Datapoints.Update(datapoint);
                    context.SaveChanges();
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    internal bool UpdateDateTimeValue(EnergyKey tag, DateTime value, Guid id)
    {
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                var datapoint = context.Datapoints.Find(
                    tag, 
                    id.ToString());

                if (datapoint != null)
                {
                    // The DateTime is stored through ToString, and GetDateTimeValue reads it back
                    // with DateTime.Parse.
                    datapoint.Value = value.ToString();
                    datapoint.ValueType = SampleKind.DateTime;
                    datapoint.Timestamp = DateTime.UtcNow;
                    context.Datapoints.Update(datapoint);
                    context.SaveChanges();
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            $"{ex.Message}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            return false;
        }
    }

    internal bool UpdateArchiveValue(EnergyKey tag, AutarkyValueArchive value, Guid id)
    {
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                var datapoint = context.Datapoints.Find(
                    tag, 
                    id.ToString());

                if (datapoint != null)
                {
                    // The archive object is stored as a Newtonsoft JSON string under the
                    // AutarkyArchive kind; GetArchiveValue reads it back through
                    // EnergyHelpers.Deserialize.
                    datapoint.Value = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                    datapoint.ValueType = SampleKind.AutarkyArchive;
                    datapoint.Timestamp = DateTime.UtcNow;
                    context.Datapoints.Update(datapoint);
                    context.SaveChanges();
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    internal Datapoint FindDatapoint(EnergyKey tag, Guid id)
    {
        Datapoint point = null;
        // There is no try block here, so database errors reach the caller; a null result means no
        // row has that key.
        using (GatewayDbContext context = new GatewayDbContext())
        {
            point = context.Datapoints.Find(
                tag,
                id.ToString());
        }

        return point;
    }
    
    internal DateTime GetDateTimeValue(EnergyKey tag, Guid id)
    {
        try
        {
            Datapoint point = null;
            using (GatewayDbContext context = new GatewayDbContext())
            {
                point = context.Datapoints.Find(
                    tag,
                    id.ToString());
            }

            // A missing row leaves point null, and the exception this raises is caught below, so
            // both a missing datapoint and unparsable text yield the current UTC time.
            return DateTime.Parse(point.Value);
        }
        catch (Exception ex)
        {
            $"{ex.Message}{tag.ToString()}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            return DateTime.UtcNow;
        }
    }

    internal float GetFloatValue(EnergyKey tag, Guid id)
    {
        try
        {
            Datapoint point = null;
            using (GatewayDbContext context = new GatewayDbContext())
            {
                point = context.Datapoints.Find(
                    tag,
                    id.ToString());
            }

            // A missing row or unparsable text ends in the catch and gives 0, which callers cannot
            // tell apart from a stored 0.
            return float.Parse(point.Value);
        }
        catch (Exception ex)
        {
            $"{ex.Message}{tag.ToString()}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            return 0;
        }
    }

    internal AutarkyValueArchive GetArchiveValue(EnergyKey tag, Guid id)
    {
        try
        {
            Datapoint point = null;
            using (GatewayDbContext context = new GatewayDbContext())
            {
                point = context.Datapoints.Find(
                    tag,
                    id.ToString());
            }

            return EnergyHelpers.Deserialize<AutarkyValueArchive>(point.Value);
        }
        catch (Exception ex)
        {
            $"{ex.Message}{tag.ToString()}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            // Gives null when the row is missing or its text cannot be deserialized.
            return null;
        }
    }

    internal DateTime GetTimestamp(EnergyKey tag, Guid id)
    {
        try
        {
            Datapoint point = null;
            using (GatewayDbContext context = new GatewayDbContext())
            {
                point = context.Datapoints.Find(
                    tag,
                    id.ToString());
            }

            // Returns the time of the last write set by the Update methods; a missing row falls
            // back to the current UTC time.
            return point.Timestamp;
        }
        catch (Exception ex)
        {
            $"{ex.Message}{tag.ToString()}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            return DateTime.UtcNow;
        }
    }
    #endregion

    #region Project Methods
    internal Project CreateProject(PluginManifest project)
    {
        Project proj = null;
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                // The project key is the manifest GID as a string, the same form datapoints use as
                // ProjectReferenceID; no auth token is set here, unlike in SaveProject.
                proj = new Project()
                {
                    ID = project.GID.ToString(),
                    Author = project.Author,
                    Description = project.Description,
                    Name = project.Name
                };
                context.Projects.Add(proj);
                context.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            $"{ex.Message}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
        }
        // proj is assigned before the save, so if SaveChanges throws, the unsaved object is still
        // returned after the error is logged.
        return proj;
    }

    /// <summary>
    /// Inserts the project if it is missing, otherwise updates it; on any failure returns null. A
    /// new project is stored with the given auth token.
    /// </summary>
    internal Project SaveProject(PluginManifest project, string authToken)
    {
        Project proj = null;
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                // An entity loaded by Find is tracked by this context, so the property changes in
                // the else branch are written by the single SaveChanges below without an Update
                // call.
                proj = context.Projects.Find(
                    project.GID.ToString());

                if (proj == null)
                {
                    "Project not found. Create New!".Log<GatewayDataService>(LogLevel.Information);
                    proj = new Project()
                    {
                        ID = project.GID.ToString(),
                        Author = project.Author,
                        Description = project.Description,
                        Name = project.Name,
                        AuthToken = authToken
                    };
                    context.Projects.Add(proj);
                }
                else
                {
                    proj.Author = project.Author;
                    proj.Description = project.Description;
                    proj.Name = project.Name;
                    // Only an exact empty string keeps the stored token; any other value, null
                    // included, replaces it.
                    if (authToken != string.Empty)
                    {
                        proj.AuthToken = authToken;
                    }
                }
                context.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            $"{ex.Message}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
            // Clearing proj makes every failure return null, even when the lookup or the new
            // object above had already been set.
            proj = null;
        }
        return proj;
    }

    internal bool UpdateProject(PluginManifest project, string authToken)
    {
        Project proj;
        bool update = false;
        proj = null;
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                proj = context.Projects.Find(
                    project.GID.ToString());
                if (proj != null)
                {
                    proj.Author = project.Author;
                    proj.Description = project.Description;
                    proj.Name = project.Name;
                    // Only an exact empty string keeps the stored token; null is not equal to it
                    // and overwrites the token.
                    if (authToken != string.Empty)
                    {
                        proj.AuthToken = authToken;
                    }
                    else
                    {
                        "Update Project without authToken".Log<GatewayDataService>(LogLevel.Debug);
                    }
                    // update is set before SaveChanges, so if the save throws the method still
                    // returns true.
                    update = true;
                }
                else
                {
                    "Project could not be updated, because in Database not found".Log<GatewayDataService>(LogLevel.Error);
                    update = false;
                }
                // Runs in both branches; when no project was found nothing is tracked, so nothing
                // is written.
                context.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            $"{ex.Message}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
        }
        return update;
    }

    internal string GetProjectAuthToken(Guid projectID)
    {
        Project proj = null;
        string authToken = null;
        try
        {
            using (GatewayDbContext context = new GatewayDbContext())
            {
                proj = context.Projects.Find(
                    projectID.ToString());
            }
            // A project that is not found and a lookup that throws both give a null token.
            if (proj != null)
            {
                authToken = proj.AuthToken;
            }
        }
        catch (Exception ex)
        {
            $"{ex.Message + " Auth token not found for project " + projectID}".Log<GatewayDataService>(LogLevel.Error, null, null, ex);
        }
        return authToken;
    }
    #endregion

}
