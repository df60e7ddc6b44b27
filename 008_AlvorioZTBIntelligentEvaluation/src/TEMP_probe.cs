namespace Alvorio.ZTBIntelligentEvaluation.Util {
 public class QualificationExpDate { public QualificationExpDate(ZTBIntelEvalHelper h){} public System.Collections.Generic.List<Entity.QualificationInfoEntity> GetQualificationInfo()=>null; }
 public class OriginalWarn { public OriginalWarn(ZTBIntelEvalHelper h){} public System.Collections.Generic.List<Entity.OriginalWarnEntity> GetOriginalWarnInfo()=>null; }
 public class ManagerConstruction { public ManagerConstruction(ZTBIntelEvalHelper h){} public System.Collections.Generic.List<PMProjectEntity> GetPMProjectsInfo()=>null; }
 public class PMProjectEntity {}
}
