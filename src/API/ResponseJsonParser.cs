/*
 * Builds and extends UTF-8 JSON response bodies for several result shapes using
 * DataContractJsonSerializer. Each Generate method builds a fresh top-level object with the given
 * version, serializes it, and records its type in the static CurrentResultType. The add methods
 * take those bytes back, deserialize them, append one item or replace the status, and serialize
 * again. Callers pass the byte array through successive add calls, so each call's output becomes
 * the next call's input. addSection also pulls option rows from the native GetOptionUIData export
 * and nests them by parent id. Any exception yields an empty byte array.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ResponseJsonParser {
    /// <summary>
    /// Instances hold no fields of their own; the only state is the static CurrentResultType, which
    /// every instance shares.
    /// </summary>
    public class ResponseJsonParser {

        /// <summary>
        /// addSection calls this once for each index from 0 up to optionListSize - 1, passing the
        /// same struct each time so it is overwritten by reference.
        /// </summary>
        [DllImport("JCCSCALL.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool GetOptionUIData(int index, ref OPTIONDATA optData);

        /// <summary>
        /// Starts a proofreading response: a ResultList with the given version and an empty results
        /// list that addProofreadResultString later appends to.
        /// </summary>
        public byte[] GenerateProofreadResultString(string version)
        {
            // Recorded so that a later addStatus deserializes these bytes as a ResultList.
            CurrentResultType = typeof(Result.ResultList);

            byte[] result;
            try
            {
                var json = new Result.ResultList();
                if (json == null) {
                    return new byte[] { };
                }

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.ResultList));
                if (serializer == null) {
                    return new byte[] { };
                }

                json.version = version;

                List<Result.Result> results = new List<Result.Result>();
                json.results = results;
                
                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, json);

                    ms.Seek(0, SeekOrigin.Begin);

                    // ToArray copies the whole buffer regardless of position; decoding and
                    // re-encoding valid UTF-8 yields the same bytes the serializer wrote.
                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                // Every failure, including serialization errors, reaches the caller only as an
                // empty array.
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }
        
        /// <summary>
        /// Appends one finding to a ResultList produced by GenerateProofreadResultString or by an
        /// earlier call of this method. Start and end are stored exactly as the line/pos pairs
        /// given. Example: candcount 2 with candidates {"x","y","z"} stores only x and y, while a
        /// candcount larger than the array throws and returns an empty array.
        /// </summary>
        public byte[] addProofreadResultString(byte[] bytes, int startLine, int startPos, int endLine, int endPos, string reason, string detail,
            int candcount, string[] candidates, int level, uint ignoreKey)
        {
            byte[] result;
            try
            {
                var iResult = new Result.Result();

                var s = new Result.Range();
                s.line = startLine ;
                s.pos = startPos ;
                var e = new Result.Range();
                e.line = endLine ;
                e.pos = endPos ;
                iResult.start = s;
                iResult.end = e;
                iResult.reason = reason;
                iResult.detail = detail;
                iResult.level = level;
                // Zero means no key, so ignorekey keeps its default value.
                if (ignoreKey != 0)
                    iResult.ignorekey = ignoreKey;

                List<string> cands = new List<string>();
                // Only the first candcount entries are copied; the array's own length is not
                // consulted.
                for (int i = 0; i < candcount; i++)
                {
                    cands.Add(candidates[i]);
                }

                iResult.candidates = cands;

                // The type is fixed to ResultList here and does not depend on CurrentResultType.
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.ResultList));
                if (serializer == null) {
                    return new byte[] { };
                }

                var ms = new System.IO.MemoryStream();
                // The incoming JSON is copied into a growable stream so the same stream can be
                // read and then rewritten.
                ms.Write(bytes, 0, bytes.Length);
                    if (ms == null) {
                    return new byte[] { };
                    }

                // Write leaves the position at the end, so it must go back to 0 before reading.
                // Empty or malformed bytes make ReadObject throw, which returns an empty array.
                ms.Position = 0;
                Result.ResultList json = serializer.ReadObject(ms) as Result.ResultList;
                // If parsing produced no object or no results list, this line throws and the catch
                // returns an empty array.
                json.results.Add(iResult);

                // Truncating to zero also moves the position back to 0, so the new JSON replaces
                // the old text. Without it, the new JSON would follow the old or leave stale bytes
                // after it.
                ms.SetLength(0);

                serializer.WriteObject(ms, json);

                ms.Seek(0, SeekOrigin.Begin);

                string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                result = Encoding.UTF8.GetBytes(jsonStr);

                ms.Close();
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Builds a standalone version response; the client id goes into the cid field of the
        /// mParams object.
        /// </summary>
        public byte[] GenerateVersionResultString(string version, string ga4ClientID)
        {
            CurrentResultType = typeof(Result.GetVersion.Result);

            byte[] result;
            try
            {
                var iResult = new Result.GetVersion.Result();

                iResult.version = version;
                Result.GetVersion.GAParams p = new Result.GetVersion.GAParams();
                p.cid = ga4ClientID;
                iResult.mParams = p;

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.GetVersion.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, iResult);

                    ms.Seek(0, SeekOrigin.Begin);

                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Starts a preset-name list response with an empty presetData list for addPreset to fill.
        /// </summary>
        public byte[] GeneratePresetResultString(string version)
        {
            CurrentResultType = typeof(Result.GetAllPresetNames.Result);

            byte[] result;
            try
            {
                var json = new Result.GetAllPresetNames.Result();
                if (json == null) {
                    return new byte[] { };
                }

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.GetAllPresetNames.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                json.version = version;

                List<Result.GetAllPresetNames.Preset> data = new List<Result.GetAllPresetNames.Preset>();
                json.presetData = data;
                
                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, json);

                    ms.Seek(0, SeekOrigin.Begin);

                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Appends one preset (id and label) to a list made by GeneratePresetResultString. A null
        /// parse result or a missing presetData list returns an empty array directly instead of
        /// going through the catch.
        /// </summary>
        public byte[] addPreset(byte[] bytes, int id, string name)
        {
            byte[] result;
            try
            {
                var preset = new Result.GetAllPresetNames.Preset();

                preset.id = id;
                preset.label = name;

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.GetAllPresetNames.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                var ms = new System.IO.MemoryStream();
                ms.Write(bytes, 0, bytes.Length);
                    if (ms == null) {
                    return new byte[] { };
                    }

                ms.Position = 0;

                Result.GetAllPresetNames.Result json = serializer.ReadObject(ms) as Result.GetAllPresetNames.Result;
                if (json == null) {
                    return new byte[] { };
                }
                if (json.presetData == null) {
                    return new byte[] { };
                }

                json.presetData.Add(preset);

                ms.SetLength(0);

                serializer.WriteObject(ms, json);

                ms.Seek(0, SeekOrigin.Begin);

                string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                result = Encoding.UTF8.GetBytes(jsonStr);

                ms.Close();
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Starts a single-preset response whose presetData carries the id, the label and an empty
        /// sections list that addSection appends to.
        /// </summary>
        public byte[] GeneratePresetByIDResultString(int presetID, string presetName, string version)
        {
            CurrentResultType = typeof(Result.GetPresetByID.Result);

            byte[] result;
            try
            {
                var json = new Result.GetPresetByID.Result();
                if (json == null) {
                    return new byte[] { };
                }

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.GetPresetByID.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                json.version = version;

                var data = new Result.GetPresetByID.Preset();
                data.id = presetID;
                data.label = presetName;
                List<Result.GetPresetByID.Section> sections = new List<Result.GetPresetByID.Section>();
                data.sections = sections;
                json.presetData = data;

                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, json);

                    ms.Seek(0, SeekOrigin.Begin);

                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Appends one labelled section to a GetPresetByID result and fills it with optionListSize
        /// options read from the native side by index. An optionListSize of 0 adds an empty
        /// section. The section is added to the parsed tree before its options are filled; this
        /// works because the same reference is serialized afterwards.
        /// </summary>
        public byte[] addSection(byte[] bytes, string name, int optionListSize)
        {
            byte[] result;
            try
            {
                var section = new Result.GetPresetByID.Section();

                section.label = name;
                List<Result.GetPresetByID.Option> options = new List<Result.GetPresetByID.Option>();
                section.options = options;

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.GetPresetByID.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                var ms = new System.IO.MemoryStream();
                ms.Write(bytes, 0, bytes.Length);
                    if (ms == null) {
                    return new byte[] { };
                    }

                ms.Position = 0;
                // Each level is checked in turn, so input of another shape returns an empty array
                // rather than throwing at the Add.
                Result.GetPresetByID.Result json = serializer.ReadObject(ms) as Result.GetPresetByID.Result;
                if (json == null) {
                    return new byte[] { };
                }
                if (json.presetData == null) {
                    return new byte[] { };
                }
                if (json.presetData.sections == null) {
                    return new byte[] { };
                }

                json.presetData.sections.Add(section);

                OPTIONDATA optdata = new OPTIONDATA();
                // Maps option id to the Option built for it, so later rows can find their parent.
                // Only rows at lower indexes are visible, because the map is filled as the loop
                // runs.
                Dictionary<int, Result.GetPresetByID.Option> parents = new Dictionary<int, Result.GetPresetByID.Option>();
                for (int optloop = 0 ; optloop < optionListSize ; optloop++)
                {
                    GetOptionUIData(optloop, ref optdata);
                    // min and max are passed as plain ints here, so number options always get both
                    // bounds.
                    var opt = createOption(optdata.optionid, optdata.name, optdata.type, optdata.min, optdata.max, optdata.select, optdata.value, optdata.groupname);
                    Marshal.FreeCoTaskMem(Marshal.StringToCoTaskMemUni(optdata.name));
                    Marshal.FreeCoTaskMem(Marshal.StringToCoTaskMemUni(optdata.type));
                    Marshal.FreeCoTaskMem(Marshal.StringToCoTaskMemUni(optdata.select));
                    Marshal.FreeCoTaskMem(Marshal.StringToCoTaskMemUni(optdata.groupname));
                    // A missing key leaves parent null.
                    parents.TryGetValue(optdata.parentoptionid, out Result.GetPresetByID.Option parent);
                    // Top-level placement happens when the parent id is -1 or the parent has not
                    // been seen yet. Example: rows (10, parent -1), (11, parent 10), (12, parent
                    // 99) put 10 and 12 directly in the section and 11 under 10.
                    if (optdata.parentoptionid == -1 || parent == null) {
                        section.options.Add(opt);
                    } else {
                        // Child lists are created only when needed, so leaf options keep a null
                        // options field.
                        if (parent.options == null) {
                            List<Result.GetPresetByID.Option> children = new List<Result.GetPresetByID.Option>();
                            parent.options = children;
                        }
                        parent.options.Add(opt);
                    }
                    // A repeated id replaces the earlier entry, so later children attach to the
                    // newest option with that id.
                    parents[optdata.optionid] = opt;
                }

                ms.SetLength(0);

                serializer.WriteObject(ms, json);

                ms.Seek(0, SeekOrigin.Begin);

                string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                result = Encoding.UTF8.GetBytes(jsonStr);

                ms.Close();
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Converts one option row into an Option node whose value type depends on the type string.
        /// For boolean, any nonzero value becomes true (2 gives true, 0 gives false). For enum,
        /// select is split on commas into items numbered by position, so "Low,High" gives Low=0 and
        /// High=1, and value stays the numeric index. For number, min and max are copied when
        /// non-null. Any other type keeps the raw int.
        /// </summary>
        public Result.GetPresetByID.Option createOption(int optionID, string name, string type, int? min, int? max, string select, int value, string groupName)
        {
            Result.GetPresetByID.Option option = null;
            try
            {
                option = new Result.GetPresetByID.Option();

                option.optionid = optionID;
                option.label = name;
                option.type = type;

                // A null type throws here; the catch then returns the option with only its id,
                // label and type set.
                if (type.Equals("boolean"))
                {
                    option.value = (value != 0);
                }
                else if (type.Equals("enum"))
                {
                    if (select != null) {
                        List<Result.GetPresetByID.SelectItem> selectList = new List<Result.GetPresetByID.SelectItem>();
                        option.select = selectList;
                        // Split keeps empty entries, so "a,,b" yields three items, the middle one
                        // with an empty name.
                        var items = select.Split(',');
                        for (int i = 0 ; i < items.Length ; i++)
                        {
                            var item = new Result.GetPresetByID.SelectItem();
                            item.name = items[i];
                            item.value = i;
                            option.select.Add(item);
                        }
                    }
                    option.value = value ;
                }
                else if (type.Equals("number"))
                {
                    option.value = value;
                    if (min != null)
                        option.min = min;
                    if (max != null)
                        option.max = max;
                }
                else
                {
                    option.value = value;
                }

                // A blank or whitespace-only group name leaves groupname unset.
                if (!string.IsNullOrWhiteSpace(groupName))
                {
                    option.groupname = groupName;
                }
            }
            catch (Exception e)
            {
                // Errors are swallowed here; the method returns null only if the Option
                // constructor itself failed.
                _ = e.Message;
            }

            return option;
        }

        /// <summary>
        /// Builds a Common.Result carrying the version and a status; reason is set only when it has
        /// non-whitespace text.
        /// </summary>
        public byte[] GenerateResultString(int statusCode, string statusType, string reason, string version)
        {
            CurrentResultType = typeof(Result.Common.Result);

            byte[] result;
            try
            {
                var iResult = new Result.Common.Result();

                iResult.version = version;

                var pStatus = new Result.Common.Status();
                pStatus.code = statusCode;
                pStatus.type = statusType;
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    pStatus.reason = reason;
                }
                iResult.status = pStatus;

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.Common.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, iResult);

                    ms.Seek(0, SeekOrigin.Begin);

                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Replaces the status on an existing response. The serializer type comes from
        /// CurrentResultType, meaning whichever Generate method ran last on any instance, so this
        /// call must follow the Generate call that produced the bytes. If the parsed object is not
        /// a Common.Result, the cast gives null, the assignment throws, and the caller receives an
        /// empty array.
        /// </summary>
        public byte[] addStatus(byte[] bytes, int statusCode, string statusType, string reason)
        {
            byte[] result;
            try
            {
                var pStatus = new Result.Common.Status();
                pStatus.code = statusCode;
                pStatus.type = statusType;
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    pStatus.reason = reason;
                }

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(CurrentResultType);
                if (serializer == null) {
                    return new byte[] { };
                }

                var ms = new System.IO.MemoryStream();
                ms.Write(bytes, 0, bytes.Length);
                    if (ms == null) {
                    return new byte[] { };
                    }

                ms.Position = 0;
                Result.Common.Result json = serializer.ReadObject(ms) as Result.Common.Result;

                // Any previous status is overwritten, not merged.
                json.status = pStatus;

                ms.SetLength(0);

                serializer.WriteObject(ms, json);

                ms.Seek(0, SeekOrigin.Begin);

                string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                result = Encoding.UTF8.GetBytes(jsonStr);

                ms.Close();
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Produces the same shape as GenerateResultString, a Common.Result with version and
        /// status, and likewise sets CurrentResultType to that type.
        /// </summary>
        public byte[] GenerateErrorResultBytes(int statusCode, string statusType, string reason, string version)
        {
            CurrentResultType = typeof(Result.Common.Result);

            byte[] result;
            try
            {
                var iResult = new Result.Common.Result();

                iResult.version = version;

                var pStatus = new Result.Common.Status();
                pStatus.code = statusCode;
                pStatus.type = statusType;
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    pStatus.reason = reason;
                }
                iResult.status = pStatus;

                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Result.Common.Result));
                if (serializer == null) {
                    return new byte[] { };
                }

                using (var ms = new MemoryStream())
                {
                    if (ms == null) {
                        return new byte[] { };
                    }

                    serializer.WriteObject(ms, iResult);

                    ms.Seek(0, SeekOrigin.Begin);

                    string jsonStr = Encoding.UTF8.GetString(ms.ToArray());
                    result = Encoding.UTF8.GetBytes(jsonStr);
                    ms.Close();
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
                return new byte[] { };
            }

            return result;
        }

        /// <summary>
        /// Starts as Common.Result, so addStatus reads its input as a Common.Result even before any
        /// Generate call has run.
        /// </summary>
        private static Type CurrentResultType = typeof(Result.Common.Result);
    }
}
