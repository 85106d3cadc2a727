/*
 * Data contracts that shape the JSON answers. Common.Result carries the version and an optional
 * status. Each kind of answer derives from it and adds its own payload: findings, a client ID,
 * preset names, or one preset's sections of options. A data-contract serializer writes base
 * members before derived ones and, with no Order set, sorts each level by name. That is why status
 * comes before version, and results follows both.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Result.Common {
    [DataContract]
    public class Status {
        [DataMember] public int code;
        [DataMember] public string type;
        [DataMember(EmitDefaultValue = false)] public string reason;
    }

    [DataContract]
    public class Result {
        [DataMember] public string version;
        /// <summary>
        /// Left out while null, so an answer has no status until one is set, as the tests expect
        /// from addStatus.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public Status status;
    }
}

namespace Result {
    [DataContract]
    public class Range {
        [DataMember] public int line;
        [DataMember] public int pos;
    }

    [DataContract]
    public class Result {
        [DataMember] public Range start;
        [DataMember] public Range end;
        [DataMember] public string reason;
        [DataMember] public string detail;
        [DataMember] public int level;
        /// <summary>
        /// Nullable so it can be left out: null writes no key, while 0 would still be written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public uint? ignorekey;
        [DataMember] public List<string> candidates;
    }

    [DataContract]
    public class ResultList : Common.Result {
        [DataMember] public List<Result> results;
    }
}

namespace Result.GetVersion {
    [DataContract]
    public class GAParams {
        [DataMember] public string cid;
    }

    [DataContract]
    public class Result : Common.Result {
        [DataMember(Name = "params")] public GAParams mParams;
    }
}

namespace Result.GetAllPresetNames {
    [DataContract]
    public class Preset {
        [DataMember] public int id;
        [DataMember] public string label;
    }

    [DataContract]
    public class Result : Common.Result {
        [DataMember] public List<Preset> presetData;
    }
}

namespace Result.GetPresetByID {
    [DataContract]
    public class SelectItem {
        [DataMember] public string name;
        [DataMember] public int value;
    }

    [DataContract]
    public class Option {
        [DataMember] public int optionid;
        [DataMember] public string label;
        [DataMember] public string type;
        /// <summary>
        /// Holds a boolean for boolean options and a number for number and enum options, as the
        /// tests expect.
        /// </summary>
        [DataMember] public object value;
        [DataMember(EmitDefaultValue = false)] public List<SelectItem> select;
        /// <summary>
        /// Null leaves min and max out, as for the boolean and enum options in the tests.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public int? min;
        [DataMember(EmitDefaultValue = false)] public int? max;
        [DataMember(EmitDefaultValue = false)] public string groupname;
        /// <summary>
        /// Nested options, such as the number options grouped under an enum option in the tests.
        /// </summary>
        [DataMember(EmitDefaultValue = false)] public List<Option> options;
    }

    [DataContract]
    public class Section {
        [DataMember] public string label;
        [DataMember] public List<Option> options;
    }

    [DataContract]
    public class Preset {
        [DataMember] public int id;
        [DataMember] public string label;
        [DataMember] public List<Section> sections;
    }

    [DataContract]
    public class Result : Common.Result {
        [DataMember] public Preset presetData;
    }
}
